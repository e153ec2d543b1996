/*
 * Holds the session item status strings and classifies them. GetStatusColor and GetReviewStatus
 * map a status to a display color and to a plain Approved, Approved With Changes or Rejected
 * outcome. The SessionItemIs checks and SessionItemHasAnnotation group the statuses into reviewed,
 * internal, external and annotated sets. Every method compares exact, case-sensitive strings, so
 * any other spelling or casing falls to the default result.
 */
using UnityEngine;

namespace Lorneren.ReviewTool.Model.Enums
{
	public static class SessionStatus
	{
		/// <summary>
		/// These are const so they can serve as the switch case labels below.
		/// </summary>
		public const string NEW						= "New";
		public const string UPDATED					= "Updated";

		public const string INTERNAL_REVIEW_IN_PROGRESS = "Internal review in progress";
		
		public const string INTERNAL_APPROVED		= "Internal approved";
		public const string INTERNAL_APPROVED_W_CHANGES	= "Internal approved with changes";
		
		public const string INTERNAL_REJECTED		= "Internal rejected";
		
		public const string EXTERNAL_READY_FOR_REVIEW = "External ready for review";
		public const string EXTERNAL_REVIEW_IN_PROGRESS = "External review in progress";
		public const string EXTERNAL_REVIEW_APPROVED = "External review approved";
		public const string EXTERNAL_REVIEW_APPROVED_W_CHANGES = "External review approved with changes";
		public const string EXTERNAL_REVIEW_REJECTED = "External review rejected";
		
		public const string EXTERNAL_READY_FOR_APPROVAL = "External ready for approval";
		public const string EXTERNAL_APPROVAL_IN_PROGRESS = "External approval in progress";
		public const string EXTERNAL_APPROVED = "External approved";
		public const string EXTERNAL_APPROVED_W_CHANGES = "External approved with changes";
		public const string EXTERNAL_REJECTED		= "External rejected";
		
		/// <summary>
		/// Closed counts as neither reviewed nor annotated in the checks below and is colored gray.
		/// </summary>
		public const string CLOSED					= "Closed";

		// Short names of the statuses above, as the proxy and the mediators use them.
		public const string INT_APPROVED						= INTERNAL_APPROVED;
		/// <summary>
		/// The aliases share values with the long names, so a switch that used both a name and its
		/// alias would not compile, because the case labels would be duplicates.
		/// </summary>
		public const string INT_APPROVED_WITH_CHANGES			= INTERNAL_APPROVED_W_CHANGES;
		public const string INT_REJECTED						= INTERNAL_REJECTED;
		public const string EXT_APPROVED						= EXTERNAL_APPROVED;
		public const string EXT_APPROVED_WITH_CHANGES			= EXTERNAL_APPROVED_W_CHANGES;
		public const string EXT_REJECTED						= EXTERNAL_REJECTED;
		public const string EXT_REVIEW_APPROVED					= EXTERNAL_REVIEW_APPROVED;
		public const string EXT_REVIEW_APPROVED_WITH_CHANGES	= EXTERNAL_REVIEW_APPROVED_W_CHANGES;
		public const string EXT_REVIEW_REJECTED					= EXTERNAL_REVIEW_REJECTED;
		public const string EXT_REVIEW_IN_PROGRESS				= EXTERNAL_REVIEW_IN_PROGRESS;
		public const string EXT_APPROVAL_IN_PROGRESS			= EXTERNAL_APPROVAL_IN_PROGRESS;
		public const string READY_FOR_EXT_REVIEW				= EXTERNAL_READY_FOR_REVIEW;

		// Review outcomes as shown to the user (TRS_: translated) and as an item decision; the
		// values are those GetReviewStatus returns.
		public const string TRS_APPROVED						= SessionItemStatus.APPROVED;
		public const string TRS_APPROVED_WITH_CHANGES			= SessionItemStatus.APPROVED_W_CHANGES;
		public const string TRS_REJECTED						= SessionItemStatus.REJECTED;
		public const string TRS_NEW								= SessionItemStatus.NEW;
		/// <summary>
		/// These hold the same values as the TRS_ constants above, so the two sets are
		/// interchangeable.
		/// </summary>
		public const string SessionItemAPPROVED					= SessionItemStatus.APPROVED;
		public const string SessionItemAPPROVED_WITH_CHANGES	= SessionItemStatus.APPROVED_W_CHANGES;
		public const string SessionItemREJECTED					= SessionItemStatus.REJECTED;

		public static Color GetStatusColor(string aStatus)
		{
			// Unlisted statuses stay white: ready for review, ready for approval, approval in
			// progress, null and any unknown text.
			Color theColor = Color.white;
			
			switch (aStatus)
			{
				case NEW:
				case UPDATED:
				case INTERNAL_REVIEW_IN_PROGRESS:
				case EXTERNAL_REVIEW_IN_PROGRESS:
				case CLOSED:
					theColor = Color.gray;
					break;
				
				case INTERNAL_APPROVED:
				case EXTERNAL_APPROVED:
				case EXTERNAL_REVIEW_APPROVED:
					// Green; 0.3, 0.64 and 0.3 are about 77, 163 and 77 as byte values.
					theColor = new Color(0.3f, 0.64f, 0.3f, 1f);
					break;
				
				case INTERNAL_APPROVED_W_CHANGES:
				case EXTERNAL_APPROVED_W_CHANGES:
				case EXTERNAL_REVIEW_APPROVED_W_CHANGES:
					// Orange, for approved with changes.
					theColor = new Color(1f, 0.59f, 0f, 1f);
					break;

                case INTERNAL_REJECTED:
				case EXTERNAL_REJECTED:
                case EXTERNAL_REVIEW_REJECTED:
					// Pure red; alpha defaults to 1.
					theColor = new Color(255f / 255, 0f / 255, 0f / 255);
					break;
			}

			return theColor;
		}


        public static string GetReviewStatus(string aStatus)
        {
            // Anything that is not approved, approved with changes or rejected maps to "New",
            // including in-progress, closed and null.
            string review_status = NEW;

            switch (aStatus)
            {
                case INTERNAL_APPROVED:
                case EXTERNAL_APPROVED:
                case EXTERNAL_REVIEW_APPROVED:
                    // The returned text differs from the status constants; for example, "External
                    // review approved" gives "Approved".
                    review_status = "Approved";
                    break;
                case INTERNAL_APPROVED_W_CHANGES:
                case EXTERNAL_APPROVED_W_CHANGES:
                case EXTERNAL_REVIEW_APPROVED_W_CHANGES:
                    review_status = "Approved With Changes";
                    break;
                case INTERNAL_REJECTED:
                case EXTERNAL_REJECTED:
                case EXTERNAL_REVIEW_REJECTED:
                    review_status = "Rejected";
                    break;
            }

            return review_status;
        }

        /// <summary>
        /// True for the nine final outcomes across internal review, external review and external
        /// approval; new, updated, ready, in-progress and closed give false.
        /// </summary>
        public static bool SessionItemIsReviewed(string aStatus)
		{
			switch (aStatus)
			{
				case INTERNAL_APPROVED:
				case INTERNAL_APPROVED_W_CHANGES:
				case INTERNAL_REJECTED:
				case EXTERNAL_APPROVED:
				case EXTERNAL_APPROVED_W_CHANGES:
				case EXTERNAL_REJECTED:
				case EXTERNAL_REVIEW_APPROVED:
				case EXTERNAL_REVIEW_APPROVED_W_CHANGES:
				case EXTERNAL_REVIEW_REJECTED:
					return true;
			}

			return false;
		}
		
		public static bool SessionItemIsReviewedInternal(string aStatus)
		{
			switch (aStatus)
			{
				case INTERNAL_APPROVED:
				case INTERNAL_APPROVED_W_CHANGES:
				case INTERNAL_REJECTED:
					return true;
			}
			
			return false;
		}
		
		/// <summary>
		/// Covers the outcomes of both external review and external approval, six statuses in all.
		/// </summary>
		public static bool SessionItemIsReviewedExternal(string aStatus)
		{
			switch (aStatus)
			{
				case EXTERNAL_APPROVED:
				case EXTERNAL_APPROVED_W_CHANGES:
				case EXTERNAL_REJECTED:
				case EXTERNAL_REVIEW_APPROVED:
				case EXTERNAL_REVIEW_APPROVED_W_CHANGES:
				case EXTERNAL_REVIEW_REJECTED:
					return true;
			}
			
			return false;
		}

		/// <summary>
		/// Only with-changes and rejected outcomes count as annotated; plain approvals never do.
		/// </summary>
		public static bool SessionItemHasAnnotation(string aStatus, bool aIsExternal = false)
		{
			// With aIsExternal set, only the four external outcomes count, so internal
			// with-changes or rejected statuses give false.
			if (aIsExternal)
			{
				switch (aStatus)
				{
					case EXTERNAL_APPROVED_W_CHANGES:
					case EXTERNAL_REJECTED:
					case EXTERNAL_REVIEW_APPROVED_W_CHANGES:
					case EXTERNAL_REVIEW_REJECTED:
						return true;
				}
			}
			else
			{
				// By default internal and external outcomes both count; for example, "Internal
				// rejected" gives true here but false when aIsExternal is true.
				switch (aStatus)
				{
					case INTERNAL_APPROVED_W_CHANGES:
					case EXTERNAL_APPROVED_W_CHANGES:
					case INTERNAL_REJECTED:
					case EXTERNAL_REJECTED:
					case EXTERNAL_REVIEW_APPROVED_W_CHANGES:
					case EXTERNAL_REVIEW_REJECTED:
						return true;
				}
			}

			return false;
		}
	}
}

/*
 * Drives the review screen end to end: each test starts the app with a saved token, opens sessions
 * by clicking their rows, and checks items, bike parts, statuses and dialogs while stepping the
 * engine until a condition holds. The helpers at the bottom read everything back from shown views,
 * the review proxy's current session and the scene graph. Open and BackToList are the only moves
 * between list and review screen, and both wait until the app is no longer busy, so the next click
 * lands on a settled screen. Each test therefore runs as a sequence of click, wait and assert.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorneren.Bikes.View.Components;
using Lorneren.Bikes.View.Components.Loading;
using Lorneren.Bikes.View.Components.Viewcontroller;
using Lorneren.ReviewTool;
using Lorneren.ReviewTool.Model.Enums;
using Lorneren.ReviewTool.Model.Proxies;
using Lorneren.ReviewTool.View.Components;
using Lorneren.ReviewTool.View.Mediators;
using Lorneren.Tests.Support;
using SFB;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Lorneren.Tests.Support.ReviewDriver;

namespace Lorneren.Tests
{
    /// <summary>
    /// ReviewTool's review screen, started as the player starts it, against the review API stand-in seeded with
    /// stubs/review-api/seed-review.json: "Africa Twin red" and "X-ADV accessories" with manifest and bundles and
    /// two items each (one with feedback), "Fireblade colours" without files, "Empty draft" without items.
    /// Driven through its views as a user would.
    /// </summary>
    public sealed class ReviewToolReviewTests : ReviewToolTest
    {
        /// <summary>
        /// Every test here works on the sessions of this seed, except one that writes an altered
        /// copy of it.
        /// </summary>
        public ReviewToolReviewTests() : base("seed-review.json") { }

        [Fact]
        public void OpensASession()
        {
            // The last argument matches the row count BackToList waits for, the four sessions of
            // this seed.
            StartAs(_Data, "tok-u1", 4);
            Open("Africa Twin red");
            Assert.Equal(new[] { "Front", "Side" }, Items().Select(i => i.label.text));
            Assert.Equal("Front", Review.reviewItemTitle.text);
            // BikeParts lists only active children of the bundle's node, so this checks which
            // parts the first item switches on.
            Assert.Equal(new[] { "AT_Frame", "AT_Body_R-292" }, BikeParts("africatwin"));
            _Api.Served("GET /files/africatwin 200");
            // The loading panel of the Bikes activity indicator mediator reports the finished
            // download.
            Assert.Equal("100%", ((Lorneren.Bikes.View.Mediators.ActivityIndicatorMediator)ApplicationBehaviour.Instance.Facade.RetrieveMediator("ActivityIndicatorMediator"))._LoadingPanel.ProgressLabel.text);
            // Waiting for the panel to be hidden before leaving the screen, so the next step does
            // not start under it.
            Engine.RunUntil(() => Shown<LoadingPanel>() == null);

            BackToList();
            Open("X-ADV accessories");
            // The second session starts on its own first item, so the screen was rebuilt for the
            // new session rather than kept.
            Assert.Equal("Three quarter", Review.reviewItemTitle.text);
            // Three parts here against two for the other bike: the parts shown are set per item
            // under each bundle's node.
            Assert.Equal(new[] { "XA_Frame", "XA_Body_NH-436", "XA_Handguards" }, BikeParts("xadventure"));

            // Without files the session goes straight to the review screen.
            BackToList();
            Open("Fireblade colours");
            // The items come from the session even though nothing was downloaded.
            Assert.Equal(new[] { "Left", "Right" }, Items().Select(i => i.label.text));
        }

        [Fact]
        public void ASessionWhoseBundleFailsToDownloadStillOpensForReview()
        {
            // A copy of the seed in the data folder with the first session's file path pointed at
            // a path the server answers with 404.
            string theSeed = Path.Combine(_Data, "seed-missing-bundle.json");
            File.WriteAllText(theSeed, File.ReadAllText(Path.Combine(Player.Program.SourceRoot(), "stubs", "review-api", "seed-review.json"))
                .Replace("\"/files/africatwin\"", "\"/files/missing\""));
            // The fixture's server is disposed so that a server on the altered seed runs in its
            // place for this test.
            _Api.Dispose();
            using (var theApi = new ReviewApi(theSeed))
            {
                // Open returning is the check: its wait needs the review screen with an item
                // selected, so the failed download must not hold the session back.
                StartAs(_Data, "tok-u1", 4);
                Open("Africa Twin red");
                theApi.Served("GET /files/missing 404");
            }
        }

        [Fact]
        public void OpeningASessionWithoutItemsDropsThePreviousItem()
        {
            StartAs(_Data, "tok-u1", 4);
            Open("Africa Twin red");
            Click(Item("Side"));
            BackToList();
            // The row is clicked directly rather than through Open, whose wait needs a current
            // item and would never end for a session without items.
            Click(Row("Empty draft").GetComponent<Button>());
            Engine.RunUntil(() => State == ApplicationState.Review && !Busy && Review != null && Items().Count == 0);
            // The Side item selected in the previous session must not remain the current item.
            Assert.Null(Api.CurrentSessionItem);
            // Nothing is shown to approve or reject.
            Assert.Equal("", Review.reviewItemTitle.text);
            Assert.False(Review.approveButton.gameObject.activeInHierarchy || Review.rejectButton.gameObject.activeInHierarchy);
        }

        [Fact]
        public void SelectsItemsAndCameraPresets()
        {
            StartAs(_Data, "tok-u1", 4);
            Open("Africa Twin red");
            Click(Item("Side"));
            // The title is waited for, since the selection reaches the screen only after it is
            // processed.
            Engine.RunUntil(() => Review.reviewItemTitle.text == "Side");
            // Side adds the topbox and side cases to the frame and body shown for Front.
            Assert.Equal(new[] { "AT_Frame", "AT_Body_R-292", "AT_Topbox", "AT_Sidecases" }, BikeParts("africatwin"));
            // Each item carries its background: Side shows the second sprite, Front the first.
            Assert.Same(Scene.backgroundSprites[1], Scene.backgroundImage.sprite);
            Assert.True(Item("Side").activeIndicator.activeSelf && !Item("Front").activeIndicator.activeSelf);

            // From Side, the last of the two items, next wraps round to Front; prev then goes back
            // to Side.
            Click(Review.nextItemButton);
            Assert.Equal("Front", Review.reviewItemTitle.text);
            Assert.Same(Scene.backgroundSprites[0], Scene.backgroundImage.sprite);
            Click(Review.prevItemButton);
            Assert.Equal("Side", Review.reviewItemTitle.text);

            Click(Review.cameraButtons.Single(c => c.name == "90").button);
            // The camera turns to the preset over frames, so the yaw is polled; DeltaAngle takes
            // the shortest signed difference on the circle, so 89.7 passes and 270 does not.
            Engine.RunUntil(() => Math.Abs(Mathf.DeltaAngle(CameraYaw(), 90f)) < 0.5f);

            BackToList();
            Open("X-ADV accessories");
            // Prev from the first of this session's two items wraps round to Rear.
            Click(Review.prevItemButton);
            Assert.Equal("Rear", Review.reviewItemTitle.text);
            // Rear shows only the frame and topbox.
            Assert.Equal(new[] { "XA_Frame", "XA_Topbox" }, BikeParts("xadventure"));
            // Showing the review screen again turned the camera back to the default preset.
            Engine.RunUntil(() => Math.Abs(Mathf.DeltaAngle(CameraYaw(), 0f)) < 0.5f);
        }

        [Fact]
        public void ApprovesWithTheStatusOfTheUsersRole()
        {
            // The approver approves an item of a session whose external review is done.
            StartAs(_Data, "tok-u2", 4);
            Open("X-ADV accessories");
            Click(Item("Rear"));
            Click(Review.approveButton);
            // Status reads the newest status entry of the item, so the wait ends once the
            // refreshed session carries the external approval.
            Engine.RunUntil(() => !Busy && Status("i4") == "External approved");
            // The item's row now shows its status icon.
            Assert.True(Item("Rear").statusIcon.enabled);
            // The session moved on: the approver has nothing left to review.
            Assert.False(Review.approveButton.gameObject.activeInHierarchy);

            // A manager approves a new item, and confirms changing an earlier decision.
            StartAs(_Data, "tok-u1", 4);
            Open("Africa Twin red");
            Click(Review.approveButton);
            // A manager's approval is recorded as internal, where the approver's was external.
            Engine.RunUntil(() => !Busy && Status("i1") == "Internal approved");
            // The outline marks approve as the decision already taken on the current item.
            Assert.True(Review.approveButton.GetComponent<Outline>().enabled);
            Click(Item("Side"));
            // Side already carries feedback in the seed, so approving it is a change of decision
            // and asks first.
            Click(Review.approveButton);
            Assert.Equal("Change decision", Shown<DialogViewComponent>().title.text);
            // btn1 confirms, and only then is the new status posted.
            Click(Shown<DialogViewComponent>().btn1);
            Engine.RunUntil(() => !Busy && Status("i2") == "Internal approved");
        }

        [Fact]
        public void RejectsAndApprovesWithChangesThroughAnAnnotation()
        {
            StartAs(_Data, "tok-u1", 4);
            Open("Africa Twin red");
            Click(Review.rejectButton);
            // Reject opens the annotation view for the current item, titled after it and holding a
            // screenshot of the scene.
            var theAnnotation = Shown<AnnotationViewComponent>();
            Assert.Equal("Front", theAnnotation.title.text);
            Assert.Equal("Rejected", theAnnotation.status.text);
            Assert.NotNull(theAnnotation.screenshot.texture);

            // A comment is required.
            Click(theAnnotation.sendButton);
            // Sending with an empty comment shows a dialog instead of posting.
            Assert.Equal("Feedback", Shown<DialogViewComponent>().title.text);
            Click(Shown<DialogViewComponent>().btn1);
            // The request log has no review post for i1, so nothing reached the server.
            Assert.DoesNotContain("POST /api/sessionitem/review/i1", _Api.Log);

            // A cancelled file dialog picks no reference image.
            Click(theAnnotation.referenceButton);
            // No path was queued for the file browser, so the picker returns nothing and the
            // reference image stays hidden.
            Assert.False(theAnnotation.referenceImage.gameObject.activeSelf);

            theAnnotation.commentInput.text = "Mirror missing";
            Click(theAnnotation.sendButton);
            // The wait covers the post, the session refresh and the row's feedback count going to
            // 1.
            Engine.RunUntil(() => !Busy && Status("i1") == "Internal rejected" && Item("Front").feedbackCount.text == "1");
            Assert.Null(Shown<AnnotationViewComponent>());
            // Once the item carries a rejection the reject button's label changes; true makes the
            // search include inactive children.
            Assert.Equal("Add more feedback", Review.rejectButton.GetComponentInChildren<Text>(true).text);
            // The last status entry of the first item is the one just posted.
            var theStatus = Api.CurrentSession.sessionItems[0].status.Last();
            Assert.Equal("Mirror missing", theStatus.comment);
            // With no reference picked, only the screenshot is uploaded.
            Assert.Equal(new[] { "screenshot" }, theStatus.data.files.Select(f => f.fileType));
            Click(Item("Front").feedbackButton);
            var theFeedback = Feedback().Single();
            Assert.Equal("Mirror missing", theFeedback.comment.text);
            // The posted JPEG of the 2880x1620 scene, fitted to the 100 wide image.
            Engine.RunUntil(() => theFeedback.image.sprite != null);
            // 2880x1620 scaled to width 100 gives a height of 1620 * 100 / 2880 = 56.25, held as
            // 56.
            Assert.Equal((100, 56), (theFeedback.image.sprite.texture.width, theFeedback.image.sprite.texture.height));

            BackToList();
            Open("X-ADV accessories");
            Click(Item("Rear"));
            Pause();
            // Approving with changes also goes through the annotation view and its comment.
            Click(Review.approveChangesButton);
            Shown<AnnotationViewComponent>().commentInput.text = "Topbox colour";
            // A 20x10 JPEG picked in the file dialog goes up as the reference image, beside the screenshot.
            var theReference = Path.Combine(_Data, "reference.jpg");
            File.WriteAllBytes(theReference, new Texture2D(20, 10).EncodeToJPG(90));
            // The queued path is what the file browser returns the next time it is opened.
            StandaloneFileBrowserDesktop.Paths.Enqueue(theReference);
            Click(Shown<AnnotationViewComponent>().referenceButton);
            // The picked image shows at its own width of 20 pixels.
            Assert.Equal(20, Shown<AnnotationViewComponent>().referenceImage.texture.width);
            Click(Shown<AnnotationViewComponent>().sendButton);
            Engine.RunUntil(() => !Busy && Status("i4") == "Internal approved with changes" && Item("Rear").feedbackCount.text == "1");
            // The screenshot is listed before the reference image in the posted status.
            Assert.Equal(new[] { "screenshot", "referenceImage" }, Api.CurrentSession.sessionItems.Single(i => i._id == "i4").status.Last().data.files.Select(f => f.fileType));
            Click(Item("Rear").feedbackButton);
            theFeedback = Feedback().Single();
            Engine.RunUntil(() => theFeedback.refImage.sprite != null);
            // 20x10 fitted to width 100 keeps its 2:1 ratio, giving 100x50.
            Assert.Equal((100, 50), (theFeedback.refImage.sprite.texture.width, theFeedback.refImage.sprite.texture.height));
        }

        [Fact]
        public void ShowsAnItemsFeedback()
        {
            StartAs(_Data, "tok-u1", 4);
            Open("X-ADV accessories");
            Click(Item("Three quarter").feedbackButton);
            var theFeedback = Feedback();
            Assert.Equal("Handguards too dark", theFeedback.Single().comment.text);
            Assert.Equal("Reviewer: Mia Manager", theFeedback.Single().reviewer.text);
            // The seeded feedback has both a screenshot and a reference image, so both sprites are
            // waited for.
            Engine.RunUntil(() => theFeedback[0].image.sprite != null && theFeedback[0].refImage.sprite != null);
            // The 16x12 image, fitted to the 100 wide image.
            Assert.Equal((100, 75), (theFeedback[0].image.sprite.texture.width, theFeedback[0].image.sprite.texture.height));
            // The reference image was fetched through the files endpoint.
            _Api.Served("GET /files/seed-ref.jpg 200");

            BackToList();
            Open("Africa Twin red");
            Click(Item("Side").feedbackButton);
            theFeedback = Feedback();
            Assert.Equal("Topbox misaligned", theFeedback.Single().comment.text);
            // Side's feedback has no reference image, so that slot is hidden.
            Assert.False(theFeedback[0].refImage.gameObject.activeSelf);
            Engine.RunUntil(() => theFeedback[0].image.sprite != null);
            // Front has no feedback, so its feedback button is disabled.
            Assert.False(Item("Front").feedbackButton.interactable);
        }

        [Fact]
        public void FinishesASessionOnceEveryItemIsReviewed()
        {
            StartAs(_Data, "tok-u1", 4);
            Open("Africa Twin red");
            // "Front" is not reviewed yet.
            Assert.False(Review.finishButton.interactable);
            // Approving Front leaves no unreviewed item in the session, which enables finish.
            Click(Review.approveButton);
            Engine.RunUntil(() => !Busy && Review.finishButton.interactable);
            Click(Review.finishButton);
            Assert.Equal("Finish session", Shown<DialogViewComponent>().title.text);
            Click(Shown<DialogViewComponent>().btn1);
            // After confirming, the app is back on the list with all four rows still shown.
            Engine.RunUntil(() => State == ApplicationState.SessionList && Rows().Count == 4 && !Busy);
            // The finish call names the session by its id.
            _Api.Served("GET /api/session/finish/s1 200");

            Open("X-ADV accessories");
            Click(Item("Rear"));
            Click(Review.approveButton);
            Engine.RunUntil(() => !Busy && Review.finishButton.interactable);
            Click(Review.finishButton);
            Click(Shown<DialogViewComponent>().btn1);
            Engine.RunUntil(() => State == ApplicationState.SessionList && Rows().Count == 4 && !Busy);
            _Api.Served("GET /api/session/finish/s2 200");
        }

        [Fact]
        public void MovesTheSceneImageWithTheSidePanel()
        {
            StartAs(_Data, "tok-u1", 4);
            Open("Africa Twin red");
            var theImage = Scene.sceneImage;
            // The scene image shows the view controller's render texture.
            Assert.Same(ViewController().SceneTexture, theImage.Texture);
            Assert.True(theImage.GetComponent<RawImage>().enabled);
            // With the side panel open the image is shifted 190 to the right; closing the panel
            // moves it back to zero.
            Assert.Equal(new Vector2(190f, 0f), Offset());
            Click(Review.leftPanelToggleButton);
            Assert.Equal(Vector2.zero, Offset());
            Click(Review.leftPanelToggleButton);
            Assert.Equal(new Vector2(190f, 0f), Offset());

            // The panel is left closed before changing session.
            Click(Review.leftPanelToggleButton);
            BackToList();
            Open("X-ADV accessories");
            // The next session keeps the zero offset, so the panel state outlives a change of
            // session.
            Assert.Equal(Vector2.zero, Offset());
            // The render texture is not replaced either.
            Assert.Same(ViewController().SceneTexture, theImage.Texture);
        }

        /// <summary>
        /// Looked up on each use, so it follows the app after a restart.
        /// </summary>
        static ReviewManagementProxy Api => Proxy<ReviewManagementProxy>(ReviewManagementProxy.NAME);

        /// <summary>
        /// Null while the review screen is not shown, which Open's wait relies on.
        /// </summary>
        static ReviewViewComponent Review => Shown<ReviewViewComponent>();

        static SceneImageContainer Scene => Shown<SceneImageContainer>();

        // Opens the session from its row and waits for the review screen with the first item selected.
        static void Open(string aTitle)
        {
            Click(Row(aTitle).GetComponent<Button>());
            // The item count check makes sure the list is built for this session and not left from
            // the last one.
            Engine.RunUntil(() => State == ApplicationState.Review && !Busy && Review != null && Api.CurrentSessionItem != null
                && Api.CurrentSession.title == aTitle && Items().Count == Api.CurrentSession.sessionItems.Count, 20);
        }

        static void BackToList()
        {
            Pause();
            Click(Shown<TopMenuViewComponent>().sessionListButton);
            // Four rows is the whole list of this seed.
            Engine.RunUntil(() => State == ApplicationState.SessionList && Rows().Count == 4 && !Busy);
        }

        /// <summary>
        /// Where(i =&gt; i) uses Unity's bool conversion to keep only components whose objects are
        /// still alive.
        /// </summary>
        static List<ReviewItemComponent> Items() { return Review.reviewItemListContainer.GetComponentsInChildren<ReviewItemComponent>().Where(i => i).ToList(); }

        static ReviewItemComponent Item(string aTitle) { return Items().Single(i => i.label.text == aTitle); }

        /// <summary>
        /// Null while the item has no status entry.
        /// </summary>
        static string Status(string aItem) { return Api.CurrentSession.sessionItems.Single(i => i._id == aItem).status.LastOrDefault()?.status; }

        static List<FeedbackItemComponent> Feedback()
        {
            // The feedback list is filled when its view opens, so the view is waited for first.
            Engine.RunUntil(() => Review.feedbackView.activeInHierarchy);
            return Review.feedbackItemListContainer.GetComponentsInChildren<FeedbackItemComponent>().ToList();
        }

        // The parts shown on the loaded bike.
        static string[] BikeParts(string aBundle)
        {
            var theBike = GameObject.Find("BikeModelPrefab").transform.Find(aBundle);
            // Hidden children are parts the current item does not use; active ones are listed in
            // child order.
            return Enumerable.Range(0, theBike.childCount).Select(theBike.GetChild).Where(c => c.gameObject.activeSelf).Select(c => c.name).ToArray();
        }

        static ViewController ViewController() { return (ViewController)ApplicationBehaviour.Instance.Facade.RetrieveMediator(ViewControllerMediator.NAME).ViewComponent; }

        /// <summary>
        /// Euler y lies in 0 to 360, so callers compare it with DeltaAngle.
        /// </summary>
        static float CameraYaw() { return ViewController().ActiveRenderCamera.transform.rotation.eulerAngles.y; }

        static Vector2 Offset() { return ((RectTransform)Scene.sceneImage.transform).anchoredPosition; }
    }
}

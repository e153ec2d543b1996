/*
 * Builds in code the object hierarchy that the review tool's start expects, then starts it with
 * staging feeds forced. Root makes inactive top-level objects, and Node finds or creates named
 * children and adds the components they lack. The login, session list and review views are wired
 * by explicit assignments first. Only then does Wire run over every MonoBehaviour under the roots,
 * filling still-empty serialized references through Create, which reuses a child named after the
 * field. After that the roots are activated, then the application object, and ScreenLog logs the
 * active views whenever that list changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Lorneren.Bikes.View.Components;
using Lorneren.Bikes.View.Components.Loading;
using Lorneren.ReviewTool.View.Components;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>
    /// The scene roots that ReviewTool's start looks up, by name and by type, each active with the component asked
    /// for and the child objects its mediator uses; the serialized references a scene would wire get a fresh object
    /// of the field's type. Staging is forced on, so the review API is the stand-in on localhost:3001
    /// (node stubs/review-api/server.js). A ScreenLog prints the screens shown, as the CLI has no display.
    /// </summary>
    public static class ReviewToolScene
    {
        /// <summary>
        /// Called from Program.Launch for reviewtool; aOptions is not read here.
        /// </summary>
        public static void Build(Dictionary<string, string> aOptions)
        {
            Resources.Root = Program.ResourceRoots("src/Alsanex/UnityLib/Resources", "src/Lorneren/Bikes/Resources");
            // A Windows player with a 1920 by 1080 screen.
            Application.platform = RuntimePlatform.WindowsPlayer;
            Screen.width = 1920;
            Screen.height = 1080;

            var theRoots = new List<GameObject>();
            // Root always makes an inactive top-level object, keeps it for activation at the end,
            // and puts the requested components on it through Node with an empty path.
            Transform Root(string aName, params Type[] aTypes)
            {
                var theRoot = new GameObject(aName);
                theRoot.SetActive(false);
                theRoots.Add(theRoot);
                return Node(theRoot.transform, "", aTypes);
            }
            Root("Main Camera", typeof(Camera)).tag = "MainCamera";
            // Bike root with an empty BikeModelPrefab child.
            Node(Root("Bike"), "BikeModelPrefab");
            Root("CameraDirectionalLights");
            Root("AfricaTwin_baseplane", typeof(MeshRenderer));
            // SceneImageContainer sits under the SceneImageCanvas root. Its scene image is a child
            // with a RawImage and the SceneImage component, set directly so that Wire later skips
            // it.
            var theContainer = Node(Root("SceneImageCanvas", typeof(Canvas)), "SceneImageContainer", typeof(SceneImageContainer)).GetComponent<SceneImageContainer>();
            theContainer.sceneImage = Node(theContainer.transform, "SceneImage", typeof(RawImage), typeof(SceneImage)).GetComponent<SceneImage>();
            // Two generated 2 by 2 sprites as the backdrop list.
            theContainer.backgroundSprites = new[] { (Sprite)Create(typeof(Sprite), "background0", null, 0), (Sprite)Create(typeof(Sprite), "background1", null, 0) };

            var theCanvas = Root("Canvas", typeof(Canvas), typeof(CanvasScaler));
            // One view component per type, for the explicit wiring below and for the ScreenLog
            // list.
            var theViews = new Dictionary<Type, Component>();
            // Each view is a canvas child named after its type with "Component" removed.
            // LoginViewComponent becomes LoginView, while BlockerView keeps its name.
            foreach (var theType in new[] { typeof(UIBackgroundComponent), typeof(HeaderViewComponent), typeof(LoadingViewComponent), typeof(TopMenuViewComponent),
                typeof(LoginViewComponent), typeof(SessionListViewComponent), typeof(ReviewViewComponent), typeof(AnnotationViewComponent), typeof(DialogViewComponent), typeof(BlockerView) })
                theViews[theType] = Node(theCanvas, theType.Name.Replace("Component", ""), theType).gameObject.GetComponent(theType);

            // Login view: the input fields and the button are set directly, and the three rows get
            // fade components.
            var theLogin = (LoginViewComponent)theViews[typeof(LoginViewComponent)];
            theLogin.usernameInput = Node(theLogin.transform, "User/Input", typeof(InputField)).GetComponent<InputField>();
            theLogin.passwordInput = Node(theLogin.transform, "Password/Input", typeof(InputField)).GetComponent<InputField>();
            theLogin.loginButton = Node(theLogin.transform, "LoginButton", typeof(Button)).GetComponent<Button>();
            foreach (var theFaded in new[] { "User", "Password", "LoginButton" })
                Node(theLogin.transform, theFaded, typeof(CanvasGroup), typeof(CanvasGroupAlphaTweenComponent));

            var theList = (SessionListViewComponent)theViews[typeof(SessionListViewComponent)];
            // One inactive row template per role, whose approver and reviewer texts are also
            // buttons, plus a Headers/<role> object. Each row goes into the list's templates as a
            // Templates entry.
            foreach (var theRole in new[] { "manager", "approver", "reviewer" }) {
                var theRow = Node(theList.transform, "Templates/" + theRole, typeof(Button), typeof(CanvasGroup), typeof(CanvasGroupAlphaTweenComponent), typeof(SessionItemComponent));
                theRow.gameObject.SetActive(false);
                var theItem = theRow.GetComponent<SessionItemComponent>();
                theItem.approver = Node(theRow, "approver", typeof(Text), typeof(Button)).GetComponent<Text>();
                theItem.reviewer = Node(theRow, "reviewer", typeof(Text), typeof(Button)).GetComponent<Text>();
                theList.templates.Add(new SessionListViewComponent.Templates { userRole = theRole, headers = Node(theList.transform, "Headers/" + theRole).gameObject, itemTemplate = theItem });
            }

            var theReview = (ReviewViewComponent)theViews[typeof(ReviewViewComponent)];
            var theReviewRoot = theReview.transform;
            theReviewRoot.gameObject.AddComponent<CanvasGroup>();
            // Four camera buttons named 0, 90, 180 and 270 under Cameras; the first one, 0, is the
            // default.
            theReview.cameraButtons = new[] { "0", "90", "180", "270" }.Select(n => new ReviewViewComponent.CameraButton {
                name = n, button = Node(theReviewRoot, "Cameras/" + n, typeof(CameraButtonComponent)).GetComponent<CameraButtonComponent>() }).ToArray();
            theReview.defaultCameraButton = theReview.cameraButtons[0];
            // Fade components shared by several panels below.
            Type[] theFade = { typeof(CanvasGroup), typeof(CanvasGroupAlphaTweenComponent) };
            theReview.topPanel = Node(theReviewRoot, "TopPanel", theFade).gameObject;
            theReview.leftPanel = Node(theReviewRoot, "LeftPanel", typeof(Image), typeof(RectTransformSizeDeltaTweenComponent),
                typeof(RectTransformAnchoredPositionTweenComponent), typeof(ImageColorTweenComponent)).gameObject;
            theReview.itemListView = Node(theReviewRoot, "LeftPanel/ItemListView", theFade).gameObject;
            theReview.feedbackView = Node(theReviewRoot, "LeftPanel/FeedbackView", theFade).gameObject;
            Node(theReviewRoot, "LeftPanel/FeedbackView/Panel/Title", typeof(Text));
            theReview.rightPanel = Node(theReviewRoot, "RightPanel", theFade).gameObject;
            theReview.bottomPanel = Node(theReviewRoot, "BottomPanel", typeof(CanvasGroup), typeof(CanvasGroupAlphaTweenComponent), typeof(RectTransformAnchoredPositionTweenComponent)).gameObject;
            theReview.leftPanelToggleButton = Node(theReviewRoot, "LeftPanelToggle", typeof(Button)).GetComponent<Button>();
            Node(theReviewRoot, "LeftPanelToggle/Arrow", typeof(TransformLocalRotationTweenComponent));
            Node(theReviewRoot, "LeftPanelToggle/Label", typeof(Text));
            // The names are ReviewViewComponent field names. Reflection sets each field to the
            // Button on the node of the same name under BottomPanel, e.g. approveButton.
            foreach (var theName in new[] { "rejectButton", "approveChangesButton", "approveButton" }) {
                var theButton = Node(theReviewRoot, "BottomPanel/" + theName, typeof(Button), typeof(Outline));
                Node(theButton, "Label", typeof(Text));
                typeof(ReviewViewComponent).GetField(theName).SetValue(theReview, theButton.GetComponent<Button>());
            }
            theReview.reviewItemTemplate = Node(theReviewRoot, "Templates/ReviewItem", typeof(ReviewItemComponent)).gameObject;
            theReview.feedbackItemTemplate = Node(theReviewRoot, "Templates/FeedbackItem", typeof(FeedbackItemComponent)).gameObject;
            // The Templates container is made inactive, with both item templates inside it.
            Node(theReviewRoot, "Templates").gameObject.SetActive(false);

            // The loading panel goes under the canvas but is not in the view list above.
            var theLoading = Node(theCanvas, "LoadingPanel", typeof(LoadingPanel), typeof(Image), typeof(CanvasGroup));
            Node(theLoading, "AnimatingBar", typeof(Image));
            Node(theLoading, "ProgressLabel", typeof(Text), typeof(CanvasGroup));
            Node(theCanvas, "ActivityIndicator");

            // Wires every MonoBehaviour under the roots, inactive ones included. It runs only
            // after the explicit assignments, so those fields count as set and keep their objects.
            // The ScreenLog root and the application are made after this and are not wired.
            foreach (var theComponent in theRoots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true))) Wire(theComponent, 0);
            // Added so the ScreenLog list below can look up LoadingPanel like the other views.
            theViews[typeof(LoadingPanel)] = theLoading.GetComponent<LoadingPanel>();
            // ScreenLog is itself a root, so it is activated with the others; the order of this
            // list is the order of the printed screens.
            Root("ScreenLog", typeof(ScreenLog)).GetComponent<ScreenLog>().Views = new[] { typeof(LoadingViewComponent), typeof(LoginViewComponent),
                typeof(SessionListViewComponent), typeof(ReviewViewComponent), typeof(AnnotationViewComponent), typeof(DialogViewComponent), typeof(LoadingPanel) }
                .Select(t => theViews[t]).ToList();
            // The roots activate before the application object is even created.
            foreach (var theRoot in theRoots) theRoot.SetActive(true);
            var theApplication = new GameObject("Application");
            theApplication.SetActive(false);
            // ForceStagingFeeds is set while the object is still inactive, so it is in place
            // before the behaviour's Awake.
            theApplication.AddComponent<Lorneren.ReviewTool.ApplicationBehaviour>().ForceStagingFeeds = true;
            theApplication.SetActive(true);
        }

        // The child at aPath (made where missing; "" is aParent itself), with the components asked for.
        static Transform Node(Transform aParent, string aPath, params Type[] aTypes)
        {
            var theTransform = Program.Node(aParent, aPath);
            foreach (var theType in aTypes)
                if (theTransform.gameObject.GetComponent(theType) == null) theTransform.gameObject.AddComponent(theType);
            return theTransform;
        }

        // Gives each unassigned serialized reference of a project script a fresh object of the field's type.
        static void Wire(Component aComponent, int aDepth)
        {
            // Walks the component's class and its bases until it reaches a class from the assembly
            // that defines MonoBehaviour. A field is filled only when it is public or marked
            // SerializeField, of a UnityEngine.Object type, still empty, and below depth 3; a null
            // from Create leaves it empty.
            for (var theType = aComponent.GetType(); theType.Assembly != typeof(MonoBehaviour).Assembly; theType = theType.BaseType)
                foreach (var theField in theType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((theField.IsPublic || theField.IsDefined(typeof(SerializeField))) && typeof(Object).IsAssignableFrom(theField.FieldType)
                        && !(theField.GetValue(aComponent) as Object) && aDepth < 3)
                        theField.SetValue(aComponent, Create(theField.FieldType, theField.Name, aComponent.transform, aDepth));
        }

        /// <summary>
        /// Like BikesScene.Create but without materials or a depth check; the depth limit lives in
        /// Wire.
        /// </summary>
        static Object Create(Type aType, string aName, Transform aParent, int aDepth)
        {
            if (aType == typeof(Texture) || aType == typeof(Texture2D)) return new Texture2D(2, 2) { name = aName };
            if (aType == typeof(Sprite)) return Sprite.Create(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
            if (aType != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(aType) || aType.IsAbstract)) return null;
            // Node reuses a child already named after the field, so a field whose name matches a
            // node built earlier gets that node with the component added; otherwise a new child is
            // made.
            var theObject = Node(aParent, aName).gameObject;
            if (aType == typeof(GameObject)) return theObject;
            var theComponent = theObject.AddComponent(aType);
            // The new component's own references are filled one level deeper.
            Wire(theComponent, aDepth + 1);
            return theComponent;
        }
    }

    /// <summary>Prints the screens shown (and an open dialog's text) whenever they change: the CLI's display.</summary>
    public class ScreenLog : MonoBehaviour
    {
        /// <summary>
        /// The view components to report, in print order; set by Build.
        /// </summary>
        public List<Component> Views;
        /// <summary>
        /// The last printed list, null at first, so the first frame always prints.
        /// </summary>
        string _Shown;

        /// <summary>
        /// LateUpdate runs after the frame's Update calls, so the active set already includes this
        /// frame's changes.
        /// </summary>
        void LateUpdate()
        {
            // Each active view prints by its object name, with two exceptions. A dialog adds its
            // title and body text, and the session list adds every item title under
            // itemsContainer, inactive ones included.
            var theShown = string.Join(", ", Views.Where(v => v.gameObject.activeInHierarchy).Select(v => v is DialogViewComponent d
                ? "Dialog \"" + d.title.text + ": " + d.body.text + "\"" : v is SessionListViewComponent l
                ? "SessionList [" + string.Join("; ", l.itemsContainer.GetComponentsInChildren<SessionItemComponent>(true).Select(i => i.title.text)) + "]" : v.name));
            // Logs only when the joined text differs from the last one, storing the new text in
            // the same step.
            if (theShown != _Shown) Debug.Log("[screen] " + (_Shown = theShown));
        }
    }
}

/*
 * Builds in code the object hierarchy that the bikes program's start expects in its scene, then
 * starts it. Engine settings and feed paths come first, then inactive top-level roots filled with
 * named children and components, and last the activation of the roots, the application object and
 * a console logger. Every component that Root or Child adds goes through Wire, which uses
 * reflection to give each empty serialized UnityEngine.Object field a new object from Create.
 * Create wires the components it makes one level deeper, until WireDepth stops it. PlayerLog then
 * watches the running application, logs its notifications and can press the onboarding skip
 * button.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Alsanex.UnityLib.UI;
using Alsanex.UnityLib.Video;
using Lorneren.Bikes;
using Lorneren.Bikes.Configuration;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Core.Model.VO;
using Lorneren.Bikes.View.Components;
using Lorneren.Bikes.View.Components.Configuration;
using Lorneren.Bikes.View.Components.Configure;
using Lorneren.Bikes.View.Components.Configure.Packs;
using Lorneren.Bikes.View.Components.Loading;
using Lorneren.Bikes.View.Components.UserMenu;
using Lorneren.Bikes.View.Components.ViewController;
using Lorneren.Bikes.View.Components.Animation;
using PureMVC.Interfaces;
using PureMVC.Patterns;
using UnityEngine;
using UnityEngine.UI;
using Config = Lorneren.Core.Configuration.Config;
using Object = UnityEngine.Object;

namespace Player
{
    /// <summary>
    /// The scene roots that Bikes's start looks up, by name and by type, each active with the component asked
    /// for; the serialized references a scene would wire get a fresh object of the field's type.
    /// --feeds URL points Core Config's product API and static data roots at the feed stand-in (stubs/feeds).
    /// </summary>
    public static class BikesScene
    {
        /// <summary>
        /// Default for --feeds, which RenderServerScene also uses; Build gives it exactly one
        /// trailing slash before appending paths.
        /// </summary>
        public const string DefaultFeeds = "http://127.0.0.1:8642/";
        /// <summary>
        /// Recursion limit for Wire and Create: Create returns null once aDepth reaches 5. Root
        /// wires at depth 0, so its components get created references at depths 0 to 4, five
        /// levels. Child wires at depth 1 and so gets one level less.
        /// </summary>
        const int WireDepth = 5;
        // Components a script gets with GetComponent on its own GameObject, which the scene puts there.
        static readonly Dictionary<Type, Type[]> Siblings = new Dictionary<Type, Type[]> {
            [typeof(BikeSelector)] = new[] { typeof(ListTween) }, [typeof(ConfigureMenuView)] = new[] { typeof(ListTween) },
            [typeof(CloseButtonView)] = new[] { typeof(Animator) }, [typeof(MenuButtonView)] = new[] { typeof(Button) } };

        /// <summary>
        /// Called from Program.Launch. Everything it builds stays inactive until its last lines,
        /// and aOptions supplies --feeds and --skip-onboarding.
        /// </summary>
        public static void Build(Dictionary<string, string> aOptions)
        {
            // Two resource folders below the repository root, joined with the platform path
            // separator into one Resources.Root value.
            Resources.Root = Program.ResourceRoots("src/Alsanex/UnityLib/Resources", "src/Lorneren/Bikes/Resources");
            // The start sees an Android platform with a 1080 by 1920 portrait screen.
            Application.platform = RuntimePlatform.Android;
            Screen.width = 1080;
            Screen.height = 1920;
            // Normalizes the feed root to exactly one trailing slash, so X, X/ and X// all become
            // X/. A bare --feeds with no value is stored as empty by Options and gives "/".
            var theFeeds = Program.Option(aOptions, "--feeds", DefaultFeeds).TrimEnd('/') + "/";
            // Live and staging paths get the same value, so the start reaches the same root
            // whichever one it picks. With X/ the product API is X/api/products/v1/.
            Config.API_PATH = Config.API_PATH_STAGING = theFeeds + "api/products/v1/";
            // Static data comes from X/dist/ by the same rule.
            Config.DATA_PATH = Config.DATA_PATH_STAGING = theFeeds + "dist/";
            // The video stream look-up names a fixed host; it goes to the feed stand-in (which has no stream) instead.
            UnityEngine.Networking.UnityWebRequest.Hosts["www.youtube.com"] = theFeeds;
            // A player process starts with fresh statics; a second launch in one process (tests) must not reuse the
            // InputController of the destroyed scene, which the maker's class keeps in a static of its own.
            typeof(Alsanex.UnityLib.Input.InputController).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);

            // ApplicationBehaviour first in the script order (Unity's Script Execution Order): its Start registers the
            // mediators before the views' own Start runs.
            var theApplication = new GameObject("Application");
            // Kept inactive until the end of Build, so ApplicationBehaviour cannot start before
            // the objects it searches for exist.
            theApplication.SetActive(false);
            theApplication.AddComponent<ApplicationBehaviour>();
            // Every top-level root made below, so they can all be activated together near the end.
            var theRoots = new List<GameObject>();
            // With a null aParent, Root makes an inactive top-level object. Otherwise it makes a
            // child under aParent, which shares that root's inactive state. Unlike Child, it adds
            // every listed type without checking for one already there, and it wires each at depth
            // 0.
            GameObject Root(string aName, Transform aParent, params Type[] aTypes)
            {
                var theObject = new GameObject(aName);
                if (aParent == null) {
                    theObject.SetActive(false);
                    theRoots.Add(theObject);
                }
                else theObject.transform.SetParent(aParent, false);
                foreach (var theType in aTypes) Wire(theObject.AddComponent(theType), 0);
                return theObject;
            }
            // The MainCamera tag is what Camera.main looks up.
            Root("Main Camera", null, typeof(Camera)).tag = "MainCamera";
            Root("UI Camera", null, typeof(Camera));
            // The share screenshot draws the scene-image canvas through this camera, also in AR where the view
            // controller's own explore camera is off.
            Root("ExploreRenderCamera", null, typeof(Camera));
            // Both configuration components sit on one object, and its transform then parents the
            // three title templates.
            var theConfiguration = Root("BikeConfiguration", null, typeof(BikeConfiguration), typeof(ColorConfiguration)).transform;
            // The title overlay's item templates: a CanvasGroup with Title and Description texts.
            foreach (var theTemplate in new[] { "BikeTitleTemplate", "ConfigurationTitleTemplate", "ConfigurationColourTitleTemplate" }) {
                // Child makes the template object first, then its Title and Description below it;
                // each node is found or made by name.
                Child(theConfiguration, theTemplate, typeof(CanvasGroup));
                Child(theConfiguration, theTemplate + "/Title", typeof(Text));
                Child(theConfiguration, theTemplate + "/Description", typeof(Text));
            }
            // Bike is a top-level root with no component, and the model container BikeModelPrefab
            // is made as its child.
            Root("BikeModelPrefab", Root("Bike", null).transform);
            // The base plane's renderer gets a material built from the Shadow shader, named after
            // it.
            Root("AfricaTwin_baseplane", null, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Shadow")) { name = "Shadow" };
            Root("CameraDirectionalLights", null);
            // Vuforia is a plain root; the AR camera and the image target are its children and
            // stay inactive with it until the end.
            var theVuforia = Root("Vuforia", null).transform;
            Root("ARCamera", theVuforia, typeof(Camera), typeof(Vuforia.VuforiaBehaviour));
            // The AR marker: an image target with the project's found / lost handler.
            Root("ImageTarget", theVuforia, typeof(Vuforia.TrackableBehaviour), typeof(ARTrackableEventHandler));
            Root("BackgroundPlane", null);
            Root("GroundPlaneUI", null, typeof(GroundPlaneUI));
            // The main UI canvas; most of the views below are its children.
            var theCanvas = Root("Canvas", null, typeof(Canvas), typeof(CanvasScaler)).transform;
            // Built from the inside out: SceneImageCanvas is a Canvas root, SceneContainer sits
            // under it, and SceneImage under that carries the SceneImage component kept here.
            var theSceneImage = Root("SceneImage", Root("SceneContainer", Root("SceneImageCanvas", null, typeof(Canvas)).transform).transform, typeof(SceneImage)).GetComponent<SceneImage>();
            // The backdrop container: a background sprite per BikeRange.
            var theSceneContainer = theSceneImage.transform.parent.gameObject.AddComponent<SceneImageContainer>();
            // Assigned before the Wire call below, so Wire finds the field set and leaves it
            // alone.
            theSceneContainer.sceneImage = theSceneImage;
            // One sprite per BikeRange name, in the order Enum.GetNames returns them. For sprites,
            // Create ignores both the name and the parent, and each sprite is built on a 2 by 2
            // texture.
            theSceneContainer.backgroundSprites = Array.ConvertAll(Enum.GetNames(typeof(BikeRange)), n => (Sprite)Create(typeof(Sprite), n, null, 0));
            // Wired only now, because SceneImageContainer is added directly and not through Root
            // or Child. The two fields just set are skipped, and every other empty reference is
            // filled.
            Wire(theSceneContainer, 0);
            // Colour selector, with its button template, swatch image, price text and fading parts
            // built by path below it.
            var theColors = Root("ColorSelector", theCanvas, typeof(ColorSelectorView)).transform;
            Child(theColors, "ColorBar/Template", typeof(Button), typeof(Image));
            Child(theColors, "ColorBar/Template/Image", typeof(Image));
            Child(theColors, "ColorBar/Template/SelectedImage/Price", typeof(Text));
            Child(theColors, "ColorBar/Template/SelectedImage", typeof(BaseFadeTransitionBehavior));
            Child(theColors, "selectText", typeof(BaseFadeTransitionBehavior));
            // Three buttons of the same kind, each a canvas child under its own name.
            foreach (var theName in new[] { "StartARButton", "StopARButton", "ARShareButton" }) Root(theName, theCanvas, typeof(FadeButton));
            Root("BackButton", theCanvas, typeof(MenuButtonView));
            // The loading panel gets its bar image and its progress label as children.
            var theLoading = Root("LoadingPanel", theCanvas, typeof(LoadingPanel), typeof(Image), typeof(CanvasGroup)).transform;
            Child(theLoading, "AnimatingBar", typeof(Image));
            Child(theLoading, "ProgressLabel", typeof(CanvasGroup));
            Root("ActivityIndicator", theCanvas);
            // Configure panel with one child per configure view, each named after its type, e.g.
            // ConfigureMenuView.
            var theConfigure = Root("ConfigurePanel", theCanvas, typeof(ConfigurePanelView)).transform;
            foreach (var theType in new[] { typeof(ConfigureMenuView), typeof(PacksListView), typeof(PacksDetailsView), typeof(PacksDetailsOverlayView), typeof(ConfigureDetailsView), typeof(ConfigureListView) })
                Root(theType.Name, theConfigure, theType);
            // A bare path with no components: Child still creates Buttons, Mask and Content under
            // ConfigureMenuView where they are missing.
            Child(theConfigure, "ConfigureMenuView/Buttons/Mask/Content");
            // Maps each view type to the transform that holds it, for the child building below.
            var theViews = new Dictionary<Type, Transform>();
            // Each view is a canvas child named after its type's simple name, so the
            // nested-namespace ShopList type gives just ShopList.
            foreach (var theType in new[] { typeof(BikeSelector), typeof(TitleOverlay), typeof(ShareDialog), typeof(Lorneren.Bikes.View.Components.ShopList.ShopList),
                typeof(ConfigureExploreFadeComponent), typeof(FeatureSlider), typeof(UserMenuView), typeof(TermsPanel), typeof(SettingsPanelView),
                typeof(NotificationsPanel), typeof(BlockerView), typeof(RangeMenuView), typeof(RangeSelectView), typeof(BikeSelectView), typeof(BikeVideosView),
                typeof(SettingsMenuView), typeof(AccessoryCatalogueView), typeof(RotateDeviceView), typeof(MissingAccessoryIconOverlay), typeof(VideoPlayerView),
                typeof(OnBoardingView) })
                theViews[theType] = Root(theType.Name, theCanvas, theType).transform;
            // Download indicator image, two levels under the bike select view.
            Child(theViews[typeof(BikeSelectView)], "DownloadIndicatorTemplate/DownloadIndicator", typeof(Image));
            // The feature slider: wide enough to show (200 at least), its text fading on its own.
            ((RectTransform)theViews[typeof(FeatureSlider)]).sizeDelta = new Vector2(800f, 80f);
            Child(theViews[typeof(FeatureSlider)], "TextElement", typeof(BaseFadeTransitionBehavior));
            // The variant row prefab fades in and out with the selector's ListTween.
            Child(theViews[typeof(BikeSelector)], "Template", typeof(CanvasGroup));
            // The range and bike list item prefabs, and the bike popup's buttons by the names the views handle.
            var theRangeItem = Child(theViews[typeof(RangeSelectView)], "GridView/gridViewItem", typeof(Button));
            Child(theRangeItem, "Background", typeof(Image));
            Child(theRangeItem, "Text", typeof(Text));
            Child(theViews[typeof(RangeSelectView)], "BackToRangeButton", typeof(Button));
            var theBikeSelect = theViews[typeof(BikeSelectView)];
            // Both bike item prefabs get the same parts: two buttons, a bike image, a title, a
            // subtitle and a bare New object.
            foreach (var theItem in new[] { "SingleBikeItem", "MultiBikeItem" }) {
                foreach (var theButton in new[] { "MainButton", "MoreButton" }) Child(theBikeSelect, theItem + "/" + theButton, typeof(Button));
                Child(theBikeSelect, theItem + "/Bike", typeof(Image));
                Child(theBikeSelect, theItem + "/Title", typeof(Text));
                Child(theBikeSelect, theItem + "/SubTitle", typeof(Text));
                Child(theBikeSelect, theItem + "/New");
            }
            Child(theBikeSelect, "BackToCategoryButton", typeof(Button));
            foreach (var theButton in new[] { "MultiGridButton", "SingleGridButton" }) Child(theBikeSelect, theButton, typeof(Image));
            // Unless BikeSelectView assigns them itself, Popup and its buttons were created by
            // Wire when Root added the view, and each object was named after its field.
            var thePopup = theBikeSelect.GetComponent<BikeSelectView>().Popup;
            // Each popup button is renamed from the field-based name to the pair's name, then
            // given a Text and an Icon image child.
            foreach (var thePair in new[] { (thePopup.WatchVideoButton, "VideoButton"), (thePopup.RemoveBikeButton, "RemoveButton"), (thePopup.DownloadBikeButton, "DownloadButton"), (thePopup.BlockLayerButton, "PopupLayer") }) {
                thePair.Item1.name = thePair.Item2;
                Child(thePair.Item1.transform, "Text", typeof(Text));
                Child(thePair.Item1.transform, "Icon", typeof(Image));
            }
            // A progress item template under both the portrait and the landscape layout of the
            // onboarding view.
            foreach (var theLayout in new[] { "LayoutPortrait", "LayoutLandscape" }) Child(theViews[typeof(OnBoardingView)], theLayout + "/Progress/ItemTemplate", typeof(Image));
            // Share dialog: a preview RawImage, a background, and one Button per share target plus
            // close, each by name.
            var theShare = theViews[typeof(ShareDialog)];
            Child(theShare, "Image", typeof(RawImage));
            Child(theShare, "Background", typeof(Image));
            foreach (var theName in new[] { "FacebookButton", "TwitterButton", "PhotoLibraryButton", "WhatsappButton", "EmailButton", "DefaultappButton", "CloseButton" })
                Child(theShare, theName, typeof(Button));
            // Configure panel, shop list and user menu: the item templates' parts and the buttons by the names the views look up.
            var theListItem = theConfigure.GetComponent<ConfigurePanelView>().ListViewTemplate.Template;
            // An empty path means the template object itself gets the CanvasGroup, Button and
            // LayoutElement, each only if missing.
            Child(theListItem.transform, "", typeof(CanvasGroup), typeof(Button), typeof(LayoutElement));
            Child(theListItem.transform, "Line");
            Child(theListItem.AddButton.transform, "Text", typeof(Text));
            Child(theListItem.DetailsContainer.transform, "", typeof(CanvasGroup));
            Child(theConfigure.GetComponent<ConfigurePanelView>().ListViewTemplate.ParentTransform, "");
            // The configure menu's template object itself becomes a fading button.
            Child(theConfigure.Find("ConfigureMenuView").GetComponent<ConfigureMenuView>().Template.transform, "", typeof(Button), typeof(CanvasGroup));
            // Packs list item: three texts on nested layout paths, then fading button components
            // on the item itself and a bare Line child.
            var thePacksItem = theConfigure.Find("PacksListView").GetComponent<PacksListView>().Template.transform;
            foreach (var thePath in new[] { "Layout/Title", "Layout/DetailsLayout/Details", "Layout/DetailsLayout/Price" }) Child(thePacksItem, thePath, typeof(Text));
            Child(thePacksItem, "", typeof(CanvasGroup), typeof(Button));
            Child(thePacksItem, "Line");
            // Pack details: its template, price, button and vertical line objects are all reached
            // through the view's fields and get their components in place.
            var thePackDetails = theConfigure.Find("PacksDetailsView").GetComponent<PacksDetailsView>();
            Child(thePackDetails.Template.transform, "Title", typeof(Text));
            Child(thePackDetails.Template.transform, "", typeof(CanvasGroup), typeof(Button));
            Child(thePackDetails.Price.transform, "", typeof(Text));
            foreach (var theObject in new[] { thePackDetails.Price, thePackDetails.Button, thePackDetails.VerticalLine }) Child(theObject.transform, "", typeof(CanvasGroup));
            var thePackOverlay = theConfigure.Find("PacksDetailsOverlayView").GetComponent<PacksDetailsOverlayView>();
            // The overlay's three button objects are renamed, and the close one then also gets a
            // Button component.
            thePackOverlay.LeftButton.name = "Left";
            thePackOverlay.RightButton.name = "Right";
            thePackOverlay.CloseButton.name = "Close";
            Child(thePackOverlay.CloseButton.transform, "", typeof(Button));
            // The add buttons of the pack details and the configure details get the same parts: a
            // remove image, an add image and a text.
            foreach (var theButton in new[] { thePackDetails.AddButton, theConfigure.Find("ConfigureDetailsView").GetComponent<ConfigureDetailsView>().AddButton }) {
                foreach (var theName in new[] { "RemoveImage", "AddImage" }) Child(theButton.transform, theName, typeof(Image));
                Child(theButton.transform, "Text", typeof(Text));
            }
            // The shop list item template gets its three texts and is then deactivated.
            var theShopItem = theViews[typeof(Lorneren.Bikes.View.Components.ShopList.ShopList)].GetComponent<Lorneren.Bikes.View.Components.ShopList.ShopList>().ItemTemplate.transform;
            foreach (var theName in new[] { "Title", "Price", "Action" }) Child(theShopItem, theName, typeof(Text));
            theShopItem.gameObject.SetActive(false);
            // Shop list buttons, by name: close, dealer, test ride and share.
            foreach (var theName in new[] { "CloseButton", "DealerButton", "TestRideButton", "ShareButton" })
                Child(theViews[typeof(Lorneren.Bikes.View.Components.ShopList.ShopList)], theName, typeof(Button));
            foreach (var theName in new[] { "ShopListButton", "ConfigureButton", "DealerButton", "TestRideButton" }) Child(theViews[typeof(UserMenuView)], theName, typeof(Button));
            var theRangeMenu = theViews[typeof(RangeMenuView)];
            // The menu entries are plain data, not UnityEngine.Object, so Wire never fills them;
            // each entry pairs an ID with a label key.
            theRangeMenu.GetComponent<RangeMenuView>().MenuItems = new List<RangeMenuView.RangeMenuItem> {
                new RangeMenuView.RangeMenuItem { ID = "RANGE", Label = "APP_MENU_RANGE_SELECTION" }, new RangeMenuView.RangeMenuItem { ID = "ACCESSORIES", Label = "APP_MENU_ACCESSORIES_CATALOGUE" },
                new RangeMenuView.RangeMenuItem { ID = "VIDEOS", Label = "APP_MENU_VIDEO_GALLERY" }, new RangeMenuView.RangeMenuItem { ID = "DEALER", Label = "APP_MENU_CONTACT_A_DEALER" } };
            Child(theRangeMenu, "Background", typeof(Image), typeof(ImageScaler));
            Child(theRangeMenu, "OpenSettings", typeof(Button));
            var theSettingsMenu = theViews[typeof(SettingsMenuView)];
            // The settings menu gets its two entries the same way.
            theSettingsMenu.GetComponent<SettingsMenuView>().MenuItems = new List<SettingsMenuView.SettingsMenuItem> {
                new SettingsMenuView.SettingsMenuItem { ID = "LANGUAGE", Label = "APP_COUNTRY_SELECT" }, new SettingsMenuView.SettingsMenuItem { ID = "TERMS", Label = "APP_T&C'S_T&C'S" } };
            Child(theSettingsMenu, "Background", typeof(Image));
            Child(theSettingsMenu, "CloseSettings", typeof(Button));
            // Settings, terms, dialog, catalogue and video gallery: item prefabs and the buttons by the names the views handle.
            foreach (var theMenu in new[] { theRangeMenu, theSettingsMenu }) Child(theMenu, "GridView/gridViewItem", typeof(Button));
            Child(theViews[typeof(SettingsPanelView)], "CloseSettings", typeof(Button));
            Child(theViews[typeof(SettingsPanelView)], "CountryList/Template/Text", typeof(Text));
            // The country list's ScrollRect content is pointed at CountryList/Viewport/Content
            // below the panel, found or made by name.
            theViews[typeof(SettingsPanelView)].GetComponent<SettingsPanelView>().CountryList.GetComponent<ScrollRect>().content = (RectTransform)Child(theViews[typeof(SettingsPanelView)], "CountryList/Viewport/Content");
            Child(theViews[typeof(TermsPanel)], "CloseTerms", typeof(Button));
            var theNotifications = theViews[typeof(NotificationsPanel)].GetComponent<NotificationsPanel>();
            // Yes and No are renamed so that the Child calls below find them by those names and
            // add a Button only if one is missing; Close is created new.
            theNotifications.YesButton.name = "Yes";
            theNotifications.NoButton.name = "No";
            foreach (var theName in new[] { "Yes", "No", "Close" }) Child(theNotifications.transform, theName, typeof(Button));
            // Accessory catalogue: a grid item with texts and an icon, then the filter popup's
            // buttons, its option template and its list templates.
            var theCatalogue = theViews[typeof(AccessoryCatalogueView)];
            Child(theCatalogue, "GridView/gridViewItem", typeof(Button));
            foreach (var thePath in new[] { "Title", "Title/SubTitle", "Price" }) Child(theCatalogue, "GridView/gridViewItem/" + thePath, typeof(Text));
            Child(theCatalogue, "GridView/gridViewItem/Thumb/Icon", typeof(Image));
            foreach (var theName in new[] { "BikeModelsButton", "CategoriesButton", "PriceButton" }) Child(theCatalogue, "Popup/FilterMenu/FilterButtons/" + theName, typeof(Button));
            Child(theCatalogue, "Popup/FilterMenu/FilterOptions/OptionTemplate", typeof(Text));
            Child(theCatalogue, "Popup/FilterMenu/FilterOptions/OptionTemplate/Border", typeof(Button));
            Child(theCatalogue, "Popup/FilterList/FilterCategoryTemplate/Text", typeof(Text));
            foreach (var theName in new[] { "FilterBikeItemTemplate", "FilterCategoryItemTemplate" }) {
                Child(theCatalogue, "Popup/FilterList/" + theName, typeof(Button));
                Child(theCatalogue, "Popup/FilterList/" + theName + "/Text", typeof(Text));
                // Each filter item's selection marker starts inactive.
                Child(theCatalogue, "Popup/FilterList/" + theName + "/Select").gameObject.SetActive(false);
            }
            ((RectTransform)Child(theCatalogue, "Popup/PriceFilter/DragBar/HitArea")).sizeDelta = new Vector2(490f, 48f);
            // Video gallery: a back button and items in both the main and the expanded grid, each
            // with a text. Only the main item gets a background and plus and minus icons; only the
            // expanded one gets an icon with a duration text.
            var theVideos = theViews[typeof(BikeVideosView)];
            Child(theVideos, "BackToRangeButton", typeof(Button));
            foreach (var thePath in new[] { "GridView/gridViewItem", "ExpandView/GridView/gridViewItem" }) {
                Child(theVideos, thePath, typeof(Button));
                Child(theVideos, thePath + "/Text", typeof(Text));
            }
            foreach (var thePath in new[] { "Background", "Icon-plus", "Icon-minus" }) Child(theVideos, "GridView/gridViewItem/" + thePath, typeof(Image));
            Child(theVideos, "ExpandView/GridView/gridViewItem/Icon", typeof(Image));
            Child(theVideos, "ExpandView/GridView/gridViewItem/Icon/Duration/Text", typeof(Text));
            // The player template under the video player view carries the YoutubePlayer component.
            Child(theViews[typeof(VideoPlayerView)], "VideoPlayerTemplate", typeof(YoutubePlayer));
            // Icon and Text parts for the range menu items, the settings menu items and the
            // expanded range select items, added together.
            foreach (var theMenu in new[] { theRangeMenu, theSettingsMenu, theViews[typeof(RangeSelectView)].Find("ExpandView") }) {
                Child(theMenu, "GridView/gridViewItem/Icon", typeof(Image));
                Child(theMenu, "GridView/gridViewItem/Text", typeof(Text));
            }

            // The roots become active together only after every child and reference is in place,
            // and before the application object. Their components' Awake and OnEnable therefore
            // see a finished hierarchy.
            foreach (var theRoot in theRoots) theRoot.SetActive(true);
            theApplication.SetActive(true);
            // Made active at once, outside the roots list. Skip-onboarding is on whenever the flag
            // is present, whatever value follows it.
            new GameObject("PlayerLog").AddComponent<PlayerLog>().SkipOnBoarding = aOptions.ContainsKey("--skip-onboarding");
        }

        // The child at aPath (made where missing; "" is aParent itself), with the components asked for.
        static Transform Child(Transform aParent, string aPath, params Type[] aTypes)
        {
            var theTransform = Program.Node(aParent, aPath);
            foreach (var theType in aTypes)
                if (theTransform.gameObject.GetComponent(theType) == null) Wire(theTransform.gameObject.AddComponent(theType), 1);
            return theTransform;
        }

        // Gives each unassigned serialized reference a fresh object of the field's type, as a scene wires it.
        static void Wire(Component aComponent, int aDepth)
        {
            // A null component has nothing to wire.
            if (aComponent == null) return;
            // Types listed in Siblings get their companion components on the same object before
            // their fields are read.
            if (Siblings.TryGetValue(aComponent.GetType(), out var theSiblings)) Child(aComponent.transform, "", theSiblings);
            // A ScrollRect gets its Viewport and Viewport/Content children set first, so the field
            // loop below finds both already set.
            if (aComponent is ScrollRect theScroll) {
                theScroll.viewport = (RectTransform)Child(theScroll.transform, "Viewport");
                theScroll.content = (RectTransform)Child(theScroll.transform, "Viewport/Content");
            }
            // Walks the component's class and its base classes, stopping before MonoBehaviour, or
            // at the end of the chain for components that are not MonoBehaviours. DeclaredOnly
            // reads each field only on the class that declares it.
            for (var theType = aComponent.GetType(); theType != null && theType != typeof(MonoBehaviour); theType = theType.BaseType)
                foreach (var theField in theType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                    // Skips readonly and NonSerialized fields, private fields without
                    // SerializeField, fields not of a UnityEngine.Object type, and fields that
                    // already hold a live object. The "as Object" test uses Unity's null check, so
                    // a destroyed object also counts as empty.
                    if (theField.IsInitOnly || theField.IsDefined(typeof(NonSerializedAttribute)) || !(theField.IsPublic || theField.IsDefined(typeof(SerializeField)))
                        || !typeof(Object).IsAssignableFrom(theField.FieldType) || theField.GetValue(aComponent) as Object) continue;
                    // Create names the new object after the field and parents it to this
                    // component's object.
                    var theValue = Create(theField.FieldType, theField.Name, aComponent.transform, aDepth);
                    // Create returns null for types it cannot make or past WireDepth, and then the
                    // field keeps its value.
                    if (theValue != null) theField.SetValue(aComponent, theValue);
                }
        }

        /// <summary>
        /// Makes one object for a field type. Textures, sprites and materials are made directly,
        /// GameObjects and concrete components as a new child under aParent, and anything else
        /// gives null.
        /// </summary>
        static Object Create(Type aType, string aName, Transform aParent, int aDepth)
        {
            if (aType == typeof(Texture) || aType == typeof(Texture2D)) return new Texture2D(2, 2) { name = aName };
            // The sprite covers the whole 2 by 2 texture with a centred pivot; the name is not
            // applied.
            if (aType == typeof(Sprite)) return Sprite.Create(new Texture2D(2, 2), new Rect(0f, 0f, 2f, 2f), new Vector2(0.5f, 0.5f));
            // The material's shader is looked up by the field name.
            if (aType == typeof(Material)) return new Material(Shader.Find(aName)) { name = aName };
            // Returns null for other non-GameObject types, for abstract component types, and for
            // any call at aDepth 5 or more. From Root, a chain creates objects at depths 0 to 4
            // and stops at 5.
            if (aType != typeof(GameObject) && (!typeof(Component).IsAssignableFrom(aType) || aType.IsAbstract) || aDepth >= WireDepth) return null;
            var theObject = new GameObject(aName);
            theObject.transform.SetParent(aParent, false);
            if (aType == typeof(GameObject)) return theObject;
            var theComponent = theObject.AddComponent(aType);
            // The new component's own empty references are filled one level deeper.
            Wire(theComponent, aDepth + 1);
            return theComponent;
        }
    }

    /// <summary>
    /// The player's console view of the start: once the facade is up, logs the load progress, each state and the
    /// bikes in BikeConfiguration.Models when they are (re)built. With --skip-onboarding it taps the onboarding's
    /// Skip button, as the user would, when the first start shows the onboarding video.
    /// </summary>
    public class PlayerLog : MonoBehaviour
    {
        /// <summary>
        /// Set by Build from --skip-onboarding.
        /// </summary>
        public bool SkipOnBoarding;

        /// <summary>
        /// Runs every frame: it waits for the facade, registers Log once, and during onboarding
        /// clicks the skip button.
        /// </summary>
        void Update()
        {
            var theFacade = ApplicationBehaviour.Instance.Facade;
            // The facade is null until ApplicationBehaviour has set it up, so nothing happens
            // before then.
            if (theFacade == null) return;
            // The HasMediator check keeps Log from being registered again on later frames.
            if (!theFacade.HasMediator(Log.NAME)) theFacade.RegisterMediator(new Log());
            // Clicks every active Button named SkipButton on each frame for as long as the state
            // stays OnBoarding, not just once.
            if (SkipOnBoarding && ((ApplicationProxy)theFacade.RetrieveProxy(ApplicationProxy.NAME)).State == ApplicationState.OnBoarding)
                foreach (var theButton in FindObjectsOfType<Button>())
                    if (theButton.name == "SkipButton") theButton.onClick.Invoke();
        }

        /// <summary>
        /// Mediator that prints the notifications named in its interests to the console.
        /// </summary>
        class Log : Mediator
        {
            /// <summary>
            /// The new keyword hides the base NAME, so registration and HasMediator both use this
            /// name.
            /// </summary>
            public new const string NAME = "PlayerLog";
            public Log() : base(NAME) { }
            public override IEnumerable<string> ListNotificationInterests { get { return new[] { "DataLoadedProgress", "BikeDataLoaded", "ApplicationStateChanged", "RequestNotificationPanel" }; } }
            /// <summary>
            /// Prints the [player] prefix and the notification name, then one of these: the model
            /// list for BikeDataLoaded, a percent for a float body (0.25 prints as 25 percent under
            /// P0), the notification type for a NotificationRequestVO, or otherwise the body as it
            /// is.
            /// </summary>
            public override void HandleNotification(INotification aNote)
            {
                // Models from BikeProxy; each one prints as Name (NameStr, category, variant ids
                // joined by slashes).
                var theModels = ((BikeProxy)Facade.RetrieveProxy(BikeProxy.NAME)).Models;
                Debug.Log("[player] " + aNote.Name + ": " + (aNote.Name == "BikeDataLoaded"
                    ? string.Join(", ", theModels.ConvertAll(m => m.Name + " (" + m.NameStr + ", " + m.category + ", " + string.Join("/", m.ValidVariantIds) + ")"))
                    : aNote.Body is float theProgress ? theProgress.ToString("P0")
                    : aNote.Body is NotificationRequestVO theRequest ? theRequest.NotificationType : aNote.Body));
            }
        }
    }
}

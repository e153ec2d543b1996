/*
 * Tests the started Bikes program by working its views the way a user would: clicking buttons by
 * name, invoking slider pointer events and feeding fake key presses and touches, then waiting on
 * the program's proxies, notifications and scene objects. xUnit shares one App fixture across the
 * class but builds a new test object per test, so the constructor sends the program back to the
 * range menu before every test. The program's state carries from test to test, so tests clear
 * saved bikes, remove downloaded bundles or restore changed feed files first. The static helpers
 * at the bottom build on each other: OpenRange, then Download, then OpenBike.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorneren.Bikes.Configuration;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.ProductData;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.View.Components;
using Lorneren.Bikes.View.Components.Viewcontroller;
using Lorneren.Bikes.View.Enums;
using Lorneren.Core.Model.Enums;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.Core.Model.VO;
using Lorneren.Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Lorneren.Tests.Support.BikesApp;
using Object = UnityEngine.Object;

namespace Lorneren.Tests
{
    /// <summary>
    /// Browsing and opening jobs in the started Bikes program, driven from the views' own events and keys: browse the ranges,
    /// download / remove / open a bike, variants, features, colours, camera modes and gestures, back.
    /// The program starts once on a copy of the feeds (a test takes a bundle off the server).
    /// </summary>
    public class BikesBrowseTests : IClassFixture<BikesBrowseTests.App>
    {
        /// <summary>
        /// The fixture lives for the whole class, so _Started and the running program carry from
        /// one test to the next.
        /// </summary>
        public class App : BikesApp
        {
            bool _Started;
            public App() : base(CopyOfFeeds()) { }
            public void Home()
            {
                // Start runs only for the first test; later tests reuse the running program. A
                // test that calls Start itself does not reset _Started.
                if (!_Started) Start();
                _Started = true;
                // Turn is called only when the screen is wider than tall, so every test starts
                // from the same upright orientation however the previous test left it.
                if (Screen.width > Screen.height) Turn();
                GoTo(ApplicationState.RangeMenu);
                // Gives the range menu time to settle before a test looks at it.
                Frames(15);
            }
        }

        readonly App _App;
        /// <summary>
        /// Runs before each test, because xUnit builds a new instance of the class for every test.
        /// </summary>
        public BikesBrowseTests(App aApp) { _App = aApp; _App.Home(); }

        [Fact]
        public void TheRangePickerListsTheBikesOfEachRangeAndGoesBack()
        {
            // The listener is set before the range opens, so the wait further down can look for
            // exactly one close.
            var theClosed = Listen("RangeCategoryClosed");
            var theList = OpenRange("ADVENTURE");
            Assert.Equal(new[] { "AfricaTwin-2019", "XAdventure-2019" }, theList.MenuItems.Select(i => i.ID));
            // Variant names through AssetMappingProxy, thumbnails through TexturesProxy.
            Assert.Equal(new[] { "Africa Twin / Africa Twin DCT", "X-Adventure / X-Adventure ABS" }, theList.MenuItems.Select(i => i.Sublabel));
            // The sample thumbnails are 2 pixels wide, so each icon's texture width shows that
            // every item got its thumbnail.
            Assert.All(theList.MenuItems, i => Assert.Equal(2, i.Icon.texture.width));
            // Looks up the grid cell by the bike id, then its child named Title, to check the
            // label text itself.
            Assert.Equal("AFRICA TWIN", theList.GridView.GetItemByName("AfricaTwin-2019").transform.Find("Title").GetComponent<Text>().text);

            // This takes two back steps: from the bike list to the range picker, then from the
            // picker to the range menu. Opening RACING afterwards shows the list is rebuilt with
            // that range's one bike.
            Click("BackToCategoryButton");
            Engine.RunUntil(() => theClosed.Count == 1 && !theList.isActiveAndEnabled);
            Assert.True(View<RangeSelectView>().Visible);
            Click("BackToRangeButton");
            Engine.RunUntil(() => State == ApplicationState.RangeMenu);
            Assert.Equal(new[] { "FireBlade-2019" }, OpenRange("RACING").MenuItems.Select(i => i.ID));
        }

        [Fact]
        public void SelectingABikeNotYetDownloadedOffersTheDownloadWhichStoresTheBundleAndRemoveDeletesIt()
        {
            // Removes the bundle if an earlier test downloaded it. The same model object is kept,
            // so its state can be watched through the test.
            var theModel = NotDownloaded("XAdventure-2019");
            var theNotes = Listen("SelectModel", "AssetBundleDownloaded", "RemoveModel", "RequestNotificationPanel");
            // The manifest entry is read before the download so its StoredFilePath can be checked
            // again after the removal.
            var theFile = Bundle("xadventure");
            OpenRange("ADVENTURE");
            Click("SELECT-XAdventure-2019");
            Engine.RunUntil(() => Shown("DownloadButton"));
            Assert.False(Shown("RemoveButton"));
            // Selecting a bike that is not downloaded only shows the download button. It sends
            // none of the four listened notifications.
            Assert.Empty(theNotes);

            Click("DownloadButton");
            Engine.RunUntil(() => theModel.AssetBundleLoaded);
            Assert.Equal(ModelState.Loaded, theModel.State);
            Assert.Equal("AssetBundleDownloaded:xadventure", Names(theNotes));
            // The stored bundle must match the server file in the feed copy byte for byte.
            Assert.Equal(File.ReadAllBytes(Path.Combine(_App.FeedFolder, "dist/Assets/4.6/Android/xadventure")), File.ReadAllBytes(theFile.StoredFilePath));
            // The download indicator under this bike's list item must stand at 1, the full amount.
            Assert.Equal(1f, Object.FindObjectsOfType<BikeSelectDownloadIndicator>().Single(d => d.transform.parent.name == "XAdventure-2019").LoadPercentage);

            // Cleared so that only the notifications of the removal are checked.
            theNotes.Clear();
            Click("MORE-XAdventure-2019");
            Engine.RunUntil(() => Shown("RemoveButton"));
            Click("RemoveButton");
            Engine.RunUntil(() => Shown("Yes"));
            Click("Yes");
            Engine.RunUntil(() => !theModel.AssetBundleLoaded);
            // The removal first asks for the RemoveBike confirmation panel, and only after the Yes
            // answer sends RemoveModel with the bundle name.
            Assert.Equal("RequestNotificationPanel:RemoveBike RemoveModel:xadventure", Names(theNotes));
            Assert.False(File.Exists(theFile.StoredFilePath));
            Assert.Equal(ModelState.NotLoaded, theModel.State);
            Assert.False(View<BikeSelectView>().MenuItems.Single(i => i.ID == "XAdventure-2019").IsDownloaded);
        }

        [Fact]
        public void ABundleMissingOnTheServerReportsANetworkErrorAndCanBeDownloadedLater()
        {
            // The server file's bytes are kept so the finally block can put it back even if the
            // test fails. Later tests and the retry below need that file.
            var theServerFile = Path.Combine(_App.FeedFolder, "dist/Assets/4.6/Android/fireblade");
            var theContent = File.ReadAllBytes(theServerFile);
            var theModel = NotDownloaded("FireBlade-2019");
            var theNotes = Listen("AssetBundleDownloaded", "RequestNotificationPanel");
            File.Delete(theServerFile);
            try {
                OpenRange("RACING");
                Click("SELECT-FireBlade-2019");
                Engine.RunUntil(() => Shown("DownloadButton"));
                Click("DownloadButton");
                // Waits until the failed download has set the model back to NotLoaded and some
                // notification has arrived.
                Engine.RunUntil(() => theModel.State == ModelState.NotLoaded && theNotes.Count > 0);
                Frames(10);
            } finally {
                File.WriteAllBytes(theServerFile, theContent);
            }
            // Assert.Single also shows that no AssetBundleDownloaded came. The only note is the
            // request for the network-error panel.
            Assert.Equal(NotificationType.NetworkError, ((NotificationRequestVO)Assert.Single(theNotes).Value).NotificationType);
            // No download indicator is left on the FireBlade item after the failure.
            Assert.DoesNotContain(Object.FindObjectsOfType<BikeSelectDownloadIndicator>(), d => d.transform.parent.name == "FireBlade-2019");
            Assert.False(theModel.AssetBundleLoaded);
            Assert.False(File.Exists(Bundle("fireblade").StoredFilePath));

            // Yes closes the error panel. The retry then succeeds because the server file is back.
            Click("Yes");
            Click("SELECT-FireBlade-2019");
            Engine.RunUntil(() => Shown("DownloadButton"));
            Click("DownloadButton");
            Engine.RunUntil(() => theModel.AssetBundleLoaded);
        }

        [Fact]
        public void SelectingADownloadedBikeOpensItsDefaultBikeInExplore()
        {
            // With no saved MyBike for this model, it opens with its default variant and colour.
            PlayerPrefs.DeleteKey("MyBike_XAdventure-2019");
            // FireBlade is opened first so the logo changes from its 2-wide image to XAdventure's
            // 4-wide one. The wait can then tell that the switch has happened.
            OpenBike("RACING", "FireBlade-2019");
            Engine.RunUntil(() => LogoWidth() == 2);
            // Listening starts only now, so the last BikeModelChanged is XAdventure's.
            var theNotes = Listen("BikeModelChanged");
            OpenBike("ADVENTURE", "XAdventure-2019");
            Engine.RunUntil(() => LogoWidth() == 4);
            var theBike = Proxy<BikeProxy>(BikeProxy.NAME).Bike;
            Assert.Equal("XA-2019-STD NH-436", theBike.Variant.ID + " " + theBike.Color.ID);
            // The value of BikeModelChanged is the bike's scene object.
            var theInstance = (GameObject)theNotes.Last().Value;
            Assert.Equal("XAdventure-2019", theInstance.name);
            // Only the frame and the body of the default colour NH-436 are active among the
            // instance's direct children.
            Assert.Equal("XA_Frame XA_Body_NH-436", string.Join(" ", ActiveParts(theInstance)));
        }

        [Fact]
        public void ABikeTappedTwiceLoadsItsDataOnceAndPartsThatCannotBeReadReportANetworkError()
        {
            // Afresh on a data folder of its own, so no bike's data is loaded or stored yet.
            _App.Start(Path.Combine(_App.Data, Guid.NewGuid().ToString("N")));
            // Two taps in the same frame. The checks after it show the data loaded once and came
            // out whole.
            OpenBike("RACING", "FireBlade-2019", 2);
            var theData = Proxy<ProductDataProxy>(ProductDataProxy.NAME);
            Assert.Equal(new[] { "R-380", "NH-A66" }, theData.GetValidColorsByVariant().Select(c => c.ID));
            Assert.Equal(new[] { "engine", "brakes" }, Proxy<BikeProxy>(BikeProxy.NAME).GetFeatures().Select(f => f.Id));
            Assert.Equal(new[] { "Packs", "Luggage", "Protection" }, theData.GetAccessoryCategoryIDs().Select(c => c.CategoryName));

            // The AfricaTwin accessories feed is replaced by one whose price is not a number. The
            // original text is restored in the finally block.
            var theServerFile = Path.Combine(_App.FeedFolder, "api/products/v1/en-GB/bikes/AfricaTwin-2019/accessories");
            var theContent = File.ReadAllText(theServerFile);
            var theNotes = Listen("RequestNotificationPanel");
            File.WriteAllText(theServerFile, "{\"categories\":[{\"iconType\":\"LUGGAGE\",\"accessories\":[{\"assetId\":\"at_topbox\",\"price\":\"on request\"}]}]}");
            try {
                OpenRange("ADVENTURE");
                Download("AfricaTwin-2019");
                Click("SELECT-AfricaTwin-2019");
                // Download first, because selecting a bike that is not downloaded only offers the
                // download.
                Engine.RunUntil(() => theNotes.Count > 0);
            } finally {
                File.WriteAllText(theServerFile, theContent);
            }
            // Only one request comes, and it is for the network-error panel.
            Assert.Equal(NotificationType.NetworkError, ((NotificationRequestVO)Assert.Single(theNotes).Value).NotificationType);
            // The dialog's answer quits, so the tests after this one get a fresh start.
            _App.Start();
        }

        [Fact]
        public void AColourChosenInTheSelectorChangesTheBikeAndIsSavedWithMyBike()
        {
            // Clearing the saved MyBike lets the first check below find the bike stock, with no
            // stored colour.
            PlayerPrefs.DeleteKey("MyBike_AfricaTwin-2019");
            // FireBlade is opened first so that AfricaTwin is loaded fresh.
            OpenBike("RACING", "FireBlade-2019");
            OpenBike("ADVENTURE", "AfricaTwin-2019");
            var theBikes = Proxy<BikeProxy>(BikeProxy.NAME);
            var theNotes = Listen("SetColor");
            GoTo(ApplicationState.ConfigureColor);
            // Swatch buttons are named variant id, colon, colour id. Only the current STD
            // variant's swatches are shown, so DCT's WH-001 is absent.
            Engine.RunUntil(() => Shown("AT-2019-STD:NH-B53"));
            Assert.True(Shown("AT-2019-STD:R-292"));
            Assert.False(Shown("AT-2019-DCT:WH-001"));
            foreach (var theColour in new[] { "NH-B53", "R-292" }) {
                Click("AT-2019-STD:" + theColour);
                Engine.RunUntil(() => theBikes.Bike.Color.ID == theColour);
                Frames(5);
                // After each click, only the frame and the body part of the chosen colour are
                // active.
                Assert.Equal(new[] { "AT_Frame", "AT_Body_" + theColour }, ActiveParts(Object.FindObjectOfType<ModelController>().BikeInstance));
            }
            Assert.Equal("SetColor:NH-B53 SetColor:R-292", Names(theNotes));
            // The title overlay shows the name of the last chosen colour, R-292.
            Engine.RunUntil(() => Title() == "GRAND PRIX RED");
            // A stock bike's colour is not stored; once the bike is the user's own (an accessory added), it is.
            Assert.False(theBikes.IsMyBike || PlayerPrefs.HasKey("MyBike_AfricaTwin-2019"));
            // Adding an accessory makes the bike the user's own. The colour click after it is then
            // stored under MyBike_AfricaTwin-2019.
            Send("AddItem", "at_topbox");
            Click("AT-2019-STD:NH-B53");
            Engine.RunUntil(() => theBikes.Bike.Color.ID == "NH-B53");
            Assert.True(theBikes.IsMyBike);
            Assert.Contains("NH-B53", PlayerPrefs.GetString("MyBike_AfricaTwin-2019"));

            // Opening another bike and coming back reloads AfricaTwin from the saved entry, with
            // its colour and accessory.
            OpenBike("RACING", "FireBlade-2019");
            OpenBike("ADVENTURE", "AfricaTwin-2019");
            Assert.Equal("NH-B53 at_topbox", theBikes.Bike.Color.ID + " " + string.Join(" ", theBikes.Bike.Accessories.Select(a => a.ID)));
        }

        [Fact]
        public void TheBikeSelectorSwitchesTheVariantKeepingTheColourWhereTheVariantHasIt()
        {
            PlayerPrefs.DeleteKey("MyBike_AfricaTwin-2019");
            OpenBike("RACING", "FireBlade-2019");
            OpenBike("ADVENTURE", "AfricaTwin-2019");
            var theBikes = Proxy<BikeProxy>(BikeProxy.NAME);
            // The selector component is reached through its mediator's name.
            var theSelector = Mediated<BikeSelector>("BikeSelectorMediator");
            var theNotes = Listen("LoadBike", "VariantChanged");
            // Turning the screen makes the selector rows appear in Explore. The wait lasts until
            // the DCT row is there.
            Turn();
            Engine.RunUntil(() => State == ApplicationState.Explore && Rows().Contains("Africa Twin DCT"));
            Assert.Equal(new[] { "Africa Twin", "Africa Twin DCT" }, Rows());
            Assert.Equal("Africa Twin", theSelector.ActiveButton);

            SelectRow("Africa Twin DCT");
            // DCT offers R-292, so the colour is kept across the switch.
            Assert.Equal("AT-2019-DCT R-292", theBikes.Bike.Variant.ID + " " + theBikes.Bike.Color.ID);
            Assert.Equal("Africa Twin DCT", theSelector.ActiveButton);
            // LoadBike carries the variant id, and VariantChanged carries the variant object.
            Assert.Equal("AT-2019-DCT", theNotes.Single(n => n.Key == "LoadBike").Value);
            Assert.Equal("AT-2019-DCT", ((VariantVO)theNotes.Single(n => n.Key == "VariantChanged").Value).ID);
            // Tricolour is a DCT colour only: back on the standard variant the bike takes its default colour.
            Send("SetColor", "WH-001");
            SelectRow("Africa Twin");
            Assert.Equal("AT-2019-STD R-292", theBikes.Bike.Variant.ID + " " + theBikes.Bike.Color.ID);

            // An unknown row name sends nothing; an unknown variant id opens the model's default variant.
            theNotes.Clear();
            SelectRow("Africa Twin DCT");
            theSelector.OnClick("Africa Twin XL");
            // Only the DCT row's click sent LoadBike. OnClick with a name that has no row added
            // nothing.
            Assert.Equal(new object[] { "AT-2019-DCT" }, theNotes.Where(n => n.Key == "LoadBike").Select(n => n.Value));
            Send("LoadBike", "AT-2019-XL");
            Assert.Equal("AT-2019-STD", theBikes.Bike.Variant.ID);

            // With a bike of the user's own, its row brings it back.
            Send("AddItem", "at_topbox");
            // The MyBike row appears once the bike carries an accessory.
            Engine.RunUntil(() => Rows().Contains("MyBike"));
            SelectRow("Africa Twin DCT");
            // The stock DCT row loads the bike without the user's accessory.
            Assert.Empty(theBikes.Bike.Accessories);
            SelectRow("MyBike");
            Assert.Equal("AT-2019-STD at_topbox", theBikes.Bike.Variant.ID + " " + string.Join(" ", theBikes.Bike.Accessories.Select(a => a.ID)));
            Assert.Equal("MyBike", theSelector.ActiveButton);
        }

        [Fact]
        public void FeaturesAreChosenOnTheSliderBySwipeAndByDoubleTapEachWithItsCamera()
        {
            OpenBike("ADVENTURE", "AfricaTwin-2019");
            // Resets the variant to STD, which an earlier test may have left on DCT.
            Send("LoadBike", "AT-2019-STD");
            Turn();
            var theSlider = Mediated<FeatureSlider>("FeatureSliderMediator");
            var theBikes = Proxy<BikeProxy>(BikeProxy.NAME);
            var theView = Object.FindObjectOfType<ViewController>();
            // Dots leaves out the thumb. Index 0 is the leftmost position, and the features sit at
            // 1 and 2.
            Engine.RunUntil(() => theSlider.State == FeatureSlider.ComponentState.Active && Dots(theSlider).Length == 3);
            Frames(20);
            var theNotes = Listen("SelectBikeFeature", "BikeFeatureChanged");

            // A tap on the first feature's dot: its title, and its camera once the move ends.
            TapSlider(theSlider, 1);
            Engine.RunUntil(() => theBikes.BikeFeature == "engine" && Title() == "ENGINE");
            // BikeFeatureChanged arrives before SelectBikeFeature.
            Assert.Equal("BikeFeatureChanged:engine SelectBikeFeature:engine", Names(theNotes));
            Assert.Equal(InteractionMode.Feature, theView.InteractionMode);
            Frames(30);
            // The camera must end within 0.01 of the engine view. The message prints the actual
            // position if it does not.
            Assert.True((theView.ActiveRenderCamera.transform.position - new Vector3(0.6f, 0.7f, -1.8f)).magnitude < 0.01f, "engine camera at " + theView.ActiveRenderCamera.transform.position);

            // The thumb dragged onto the next dot, and held there.
            DragSlider(theSlider, 2);
            Engine.RunUntil(() => theBikes.BikeFeature == "brakes" && Title() == "BRAKES");

            // Swipes on the bike: right for the previous feature, left for the next; a double tap leaves the feature.
            Swipe(+1);
            Engine.RunUntil(() => theBikes.BikeFeature == "engine");
            Swipe(-1);
            Engine.RunUntil(() => theBikes.BikeFeature == "brakes");
            // A further left swipe past the last feature leaves brakes selected.
            Swipe(-1);
            Frames(20);
            Assert.Equal("brakes", theBikes.BikeFeature);
            DoubleTap();
            Engine.RunUntil(() => theBikes.BikeFeature == null && theView.InteractionMode == InteractionMode.Explore);

            // Each variant has its own feature camera.
            SelectRow("Africa Twin DCT");
            TapSlider(theSlider, 1);
            Engine.RunUntil(() => theBikes.BikeFeature == "engine");
            Frames(30);
            Assert.True((theView.ActiveRenderCamera.transform.position - new Vector3(0.8f, 0.6f, -1.6f)).magnitude < 0.01f, "DCT engine camera at " + theView.ActiveRenderCamera.transform.position);
            DoubleTap();
            Engine.RunUntil(() => theBikes.BikeFeature == null);
            // Coming back to STD gives the STD camera again, so the camera is chosen by variant
            // and not kept from the last use.
            SelectRow("Africa Twin");
            TapSlider(theSlider, 1);
            Engine.RunUntil(() => theBikes.BikeFeature == "engine");
            Frames(30);
            Assert.True((theView.ActiveRenderCamera.transform.position - new Vector3(0.6f, 0.7f, -1.8f)).magnitude < 0.01f, "STD engine camera at " + theView.ActiveRenderCamera.transform.position);
        }

        [Fact]
        public void TheViewCameraFollowsTheStatesAndTheTouches()
        {
            OpenBike("ADVENTURE", "AfricaTwin-2019");
            var theView = Object.FindObjectOfType<ViewController>();
            Assert.Equal(InteractionMode.Explore, theView.InteractionMode);
            Assert.Equal(RenderingMode.Explore, theView.RenderingMode);
            // The camera transform carries the Yaw and TargetDistance that the touches change.
            var theCamera = theView.ActiveCameraTransform;

            // One finger orbits the bike; two fingers spreading zoom in.
            float theYaw = theCamera.Yaw, theDistance = theCamera.TargetDistance;
            var theCentre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            // Eight points 30 pixels apart make a 210 pixel drag to the right with one finger.
            Touch(Enumerable.Range(0, 8).Select(i => theCentre + new Vector2(i * 30f, 0f)).ToArray());
            Frames(30);
            Assert.NotEqual(theYaw, theCamera.Yaw);
            // One finger turns the view but leaves the distance alone.
            Assert.Equal(theDistance, theCamera.TargetDistance);
            // The fingers spread from 100 to 400 pixels apart, which must bring the camera nearer.
            Pinch(theCentre, 100f, 400f);
            Frames(30);
            Assert.True(theCamera.TargetDistance < theDistance, "zoom " + theDistance + " -> " + theCamera.TargetDistance);
            Frames(5);
            // Once the move settles, the render camera stands exactly at the camera transform's
            // position.
            Assert.Equal(theView.ActiveRenderCamera.transform.position, theCamera.Position);

            // The configure lists use the fixed configuration camera, colour and Explore the free one.
            GoTo(ApplicationState.ConfigureCategoryList);
            Assert.Equal(InteractionMode.Configuration, theView.InteractionMode);
            GoTo(ApplicationState.ConfigureColor);
            Assert.Equal(InteractionMode.Explore, theView.InteractionMode);

            // Turning the device: the scene is drawn into a new texture of the new size, which the scene image shows.
            var theTextures = Listen("SceneTextureChanged");
            Turn();
            Engine.RunUntil(() => theTextures.Count > 0);
            var theTexture = (RenderTexture)theTextures.Last().Value;
            // The new texture is expected at 1.5 times the new screen width.
            Assert.Equal(Screen.width * 1.5f, theTexture.width);
            // The scene image must hold that very texture, not a copy of the same size.
            Assert.Same(theTexture, Object.FindObjectOfType<SceneImage>().Texture);
        }

        [Fact]
        public void BackStepsBackThroughTheStatesByButtonAndByEscape()
        {
            var theBacks = Listen("BackPressed");
            // Three frames of Escape at the range picker take the app back to the range menu.
            GoTo(ApplicationState.RangeSelect);
            Escape(3);
            Engine.RunUntil(() => State == ApplicationState.RangeMenu);

            OpenBike("ADVENTURE", "XAdventure-2019");
            GoTo(ApplicationState.ConfigureColor);
            // The back button steps from ConfigureColor to Configure, then from Configure to
            // Explore.
            foreach (var theState in new[] { ApplicationState.Configure, ApplicationState.Explore }) {
                Engine.RunUntil(() => Shown("BackButton"));
                Click("BackButton");
                Engine.RunUntil(() => State == theState);
            }
            // Esc held for a while is one back: Explore to the list of the range the bike came from.
            Escape(10);
            Frames(20);
            // Four backs in all: the first Escape, two button clicks and the held Escape, which
            // counts once.
            Assert.Equal(4, theBacks.Count);
            Assert.Equal(ApplicationState.RangeSelect, State);
            BikeSelectView theList = null;
            // The range list for ADVENTURE must be built again, with its two bikes.
            Engine.RunUntil(() => (theList = View<BikeSelectView>()) != null && theList.Visible && theList.MenuItems.Count == 2);
        }

        // ---- the user's way through the views

        static BikeSelectView OpenRange(string aRange)
        {
            // RangeSelect is reached from RangeMenu, so the app goes there first when it is
            // elsewhere.
            if (State != ApplicationState.RangeMenu) GoTo(ApplicationState.RangeMenu);
            GoTo(ApplicationState.RangeSelect);
            Engine.RunUntil(() => Shown("RANGE-" + aRange) && View<RangeSelectView>().Visible);
            Click("RANGE-" + aRange);
            BikeSelectView theList = null;
            // Waits until the list is visible, filled, and its back button is on screen.
            Engine.RunUntil(() => (theList = View<BikeSelectView>()) != null && theList.Visible && theList.MenuItems.Count > 0 && Shown("BackToCategoryButton"));
            // Lets the list settle before the test clicks on it.
            Frames(20);
            return theList;
        }

        static void OpenBike(string aRange, string aBike, int aTaps = 1)
        {
            OpenRange(aRange);
            Download(aBike);
            // Taps in one frame, as a quick double tap lands before the bike's data.
            for (int i = 0; i < aTaps; i++) ButtonNamed("SELECT-" + aBike).onClick.Invoke();
            UntilExplored(aBike);
        }

        // From the open range list, unless the bike is downloaded already.
        static void Download(string aBike)
        {
            var theModel = Model(aBike);
            // Already downloaded bikes are left as they are, so tests can open bikes in any order.
            if (!theModel.AssetBundleLoaded) {
                Click("SELECT-" + aBike);
                Engine.RunUntil(() => Shown("DownloadButton"));
                Click("DownloadButton");
                Engine.RunUntil(() => theModel.AssetBundleLoaded);
                Frames(10);
            }
        }

        // As the list's remove does it.
        static BikeConfiguration.Model NotDownloaded(string aBike)
        {
            // A bike that is not downloaded sends nothing and is returned as it is.
            var theModel = Model(aBike);
            if (theModel.AssetBundleLoaded) {
                Send("RemoveModel", theModel.AssetBundleName);
                Send("AssetBundleDeleted", theModel.AssetBundleName);
            }
            return theModel;
        }

        static void Escape(int aFrames)
        {
            // The key stays down for aFrames frames. The extra frame after the release lets the
            // release be seen.
            Input.SetKey(KeyCode.Escape, true);
            Frames(aFrames);
            Input.SetKey(KeyCode.Escape, false);
            Frames(1);
        }

        static Image[] Dots(FeatureSlider aSlider)
        {
            // Images named _Dot, without the slider's own Dot, sorted left to right by anchorMin.x
            // so an index gives a position.
            return aSlider.GetComponentsInChildren<Image>().Where(i => i.name.StartsWith("_Dot") && i != aSlider.Dot).OrderBy(i => i.rectTransform.anchorMin.x).ToArray();
        }

        static void TapSlider(FeatureSlider aSlider, int aDot)
        {
            // The event has no event system. Its position is the dot's world position.
            var thePointer = new PointerEventData(null) { position = Dots(aSlider)[aDot].transform.position };
            // Pointer down and up two frames apart make a tap on that dot.
            aSlider.OnPointerDown(thePointer);
            Frames(2);
            aSlider.OnPointerUp(thePointer);
            Frames(2);
        }

        static void DragSlider(FeatureSlider aSlider, int aDot)
        {
            // Unlike the tap, this press starts on the thumb, and its current raycast names the
            // thumb's object.
            var thePointer = new PointerEventData(null) { position = aSlider.Thumb.transform.position, pointerCurrentRaycast = new RaycastResult { gameObject = aSlider.Thumb.gameObject } };
            aSlider.OnPointerDown(thePointer);
            Frames(2);
            thePointer.position = Dots(aSlider)[aDot].transform.position;
            aSlider.OnDrag(thePointer);
            // The pointer is held on the dot for ten frames before the release.
            Frames(10);
            aSlider.OnPointerUp(thePointer);
            Frames(2);
        }

        // One finger: down at the first point, moved through the others, lifted at the last; a frame each.
        static void Touch(params Vector2[] aPath)
        {
            // Runs one step more than there are points. With three points: Began at p0, Moved at
            // p1, Moved at p2, Ended at p2, because the index is clamped. With one point it is
            // Began then Ended at the same spot.
            for (int i = 0; i <= aPath.Length; i++) {
                var thePhase = i == 0 ? TouchPhase.Began : i == aPath.Length ? TouchPhase.Ended : TouchPhase.Moved;
                Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = aPath[Math.Min(i, aPath.Length - 1)], phase = thePhase });
                Frames(1);
            }
        }

        // Two fingers about a centre, their spread going from one distance to the other.
        static void Pinch(Vector2 aCentre, float aFrom, float aTo)
        {
            for (int i = 0; i <= 6; i++) {
                // The spread stays at aFrom for steps 0 and 1 and reaches aTo at step 5. For 100
                // to 400 the half distances are 50, 50, 87.5, 125, 162.5, 200, 200.
                float theHalf = Mathf.Lerp(aFrom, aTo, Mathf.Clamp01((i - 1) / 4f)) / 2f;
                var thePhase = i == 0 ? TouchPhase.Began : i == 6 ? TouchPhase.Ended : TouchPhase.Moved;
                Input.SetTouches(new UnityEngine.Touch { fingerId = 0, position = aCentre - new Vector2(theHalf, 0f), phase = thePhase },
                    new UnityEngine.Touch { fingerId = 1, position = aCentre + new Vector2(theHalf, 0f), phase = thePhase });
                Frames(1);
            }
        }

        static void Swipe(int aDirection)
        {
            var theCentre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            // Five points 10% of the screen width apart, so 40% in all. The sign of aDirection
            // picks the way: +1 moves right.
            Touch(Enumerable.Range(0, 5).Select(i => theCentre + new Vector2(aDirection * i * Screen.width * 0.1f, 0f)).ToArray());
            // Gives the feature change time to happen before the caller checks it.
            Frames(15);
        }

        static void DoubleTap()
        {
            var theCentre = new Vector2(Screen.width / 2f, Screen.height / 2f);
            // Two one-point touches, each a Began frame then an Ended frame.
            Touch(theCentre);
            Touch(theCentre);
            Frames(5);
        }

        /// <summary>
        /// Row names in the selector's item order.
        /// </summary>
        static string[] Rows() { return Mediated<BikeSelector>("BikeSelectorMediator").Items.Select(i => i.name).ToArray(); }

        static void SelectRow(string aName)
        {
            // Single fails the test when no row has that name.
            Mediated<BikeSelector>("BikeSelectorMediator").Items.Single(i => i.name == aName).Button.onClick.Invoke();
            Frames(5);
        }

        // The title overlay's current text.
        static string Title()
        {
            // Only groups faded in past half alpha that have a Title child count. The last one
            // wins, and null comes back if there is none.
            return Object.FindObjectOfType<TitleOverlay>().GetComponentsInChildren<CanvasGroup>().Where(g => g.alpha > 0.5f && g.transform.Find("Title"))
                .Select(g => g.transform.Find("Title").GetComponent<Text>().text).LastOrDefault();
        }

        // The width of the logo the title overlay shows: the sample logos are blank, FireBlade's 2 wide, XAdventure's 4.
        static int LogoWidth()
        {
            // Gives 0 when no visible group has an image, because LastOrDefault returns the int
            // default.
            return Object.FindObjectOfType<TitleOverlay>().GetComponentsInChildren<CanvasGroup>().Where(g => g.alpha > 0.5f && g.GetComponent<Image>())
                .Select(g => g.GetComponent<Image>().sprite.texture.width).LastOrDefault();
        }

        /// <summary>
        /// FindObjectsOfType returns only active objects, so Shown means the button exists and is
        /// active.
        /// </summary>
        static Button ButtonNamed(string aName) { return Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.name == aName); }
        static bool Shown(string aButton) { return ButtonNamed(aButton) != null; }

        static void Click(string aButton)
        {
            var theButton = ButtonNamed(aButton);
            // On failure, the message lists the names of the buttons that are on screen.
            Assert.True(theButton != null, "no button " + aButton + " on screen: " + string.Join(", ", Object.FindObjectsOfType<Button>().Select(b => b.name)));
            theButton.onClick.Invoke();
            Frames(2);
        }

        /// <summary>
        /// The manifest entry for a bundle name, which gives where the bundle is stored.
        /// </summary>
        static AssetFileManifestVO Bundle(string aName) { return Proxy<AssetBundlesProxy>(AssetBundlesProxy.NAME).GetAssetFileByAssetBundleName(aName); }

        static string[] ActiveParts(GameObject aBike)
        {
            // Only direct children that are themselves active, in hierarchy order.
            return Enumerable.Range(0, aBike.transform.childCount).Select(aBike.transform.GetChild).Where(c => c.gameObject.activeSelf).Select(c => c.name).ToArray();
        }

        static string Names(List<KeyValuePair<string, object>> aNotes)
        {
            // A panel request is written with its NotificationType and other values through their
            // string form. A null value leaves the key alone, for example
            // "RemoveModel:xadventure".
            return string.Join(" ", aNotes.Select(n => n.Key + (n.Value is NotificationRequestVO r ? ":" + r.NotificationType : n.Value != null ? ":" + n.Value : "")));
        }
    }
}

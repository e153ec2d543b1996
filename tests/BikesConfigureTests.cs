/*
 * Drives the started bikes program through xunit facts that click its UI, send its notifications,
 * call its panels and then read back its proxies, views and the analytics log. Most facts call
 * Begin, which starts the shared App fixture, deletes the saved bike from PlayerPrefs, opens the
 * default model into Explore and empties FirebaseAnalytics.Logged, so Analytics shows only what
 * that fact caused. Click asserts that a button is shown and interactable, invokes its onClick and
 * runs frames so the program's reactions settle before the next assertion. Answer reads and
 * answers the confirmation panel, and Fitted turns the bike's accessories and pack into one
 * comparable string. All facts share one App instance, so a fact that changes shared settings such
 * as the market or the camera permission sets them back before it ends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alsanex.UnityLib.UI;
using Firebase.Analytics;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.VO;
using Lorneren.Bikes.View.Components;
using Lorneren.Bikes.View.Components.Configure;
using Lorneren.Bikes.View.Components.Configure.Packs;
using Lorneren.Bikes.View.Components.ShopList;
using Lorneren.Bikes.View.Components.UserMenu;
using Lorneren.Bikes.View.Components.Viewcontroller;
using Lorneren.Bikes.View.Enums;
using Lorneren.Bikes.View.Mediators;
using Lorneren.Bikes.View.Mediators.ColorSelection;
using Lorneren.Core.Model.Proxies.Loading;
using Lorneren.Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using Vuforia;
using Xunit;
using static Lorneren.Tests.Support.BikesApp;
using Object = UnityEngine.Object;

namespace Lorneren.Tests
{
    /// <summary>
    /// Bikes configuration jobs through the started program, from an open Africa Twin: accessories and packs, prices and the
    /// shop list, outbound links, share, AR and the analytics they log.
    /// </summary>
    public class BikesConfigureTests : IClassFixture<BikesConfigureTests.App>
    {
        /// <summary>
        /// An empty subclass, so xunit builds one App as the fixture of this class and hands the
        /// same instance to each fact through the constructor.
        /// </summary>
        public class App : BikesApp { }

        readonly App _App;

        public BikesConfigureTests(App aApp) { _App = aApp; }

        // ---- Configure accessories and packs

        [Fact]
        public void ConfigureAddsAndRemovesAccessoriesFromTheCategoryLists()
        {
            Begin();
            // UserMenuView exists only in landscape, so this must come before any click on the
            // user menu.
            Landscape();
            Click(View<UserMenuView>().transform, "ConfigureButton");
            Category("luggage");
            Assert.Equal(ApplicationState.ConfigureCategoryList, State);
            // Each row reads as label, price and the add button's caption, in the order the
            // luggage list lays them out, so a new luggage item or a reordering changes this
            // array.
            Assert.Equal(new[] { "SIDE CASES £799.00 ADD", "TOP BOX £399.00 ADD" },
                Rows("luggage").Select(r => r.Label.text + " " + r.Price.text + " " + r.AddButton.GetComponentInChildren<Text>().text));
            // Records from here on; the count at the end expects three changes: the top box added,
            // the grips added with their harness as a single change, and the top box removed.
            var theSeen = Listen("BikeItemChanged");
            Click(Row("luggage", "at_topbox").AddButton);
            Assert.Equal("at_topbox", Fitted);
            Assert.Equal("REMOVE", Row("luggage", "at_topbox").AddButton.GetComponentInChildren<Text>().text);
            // The user menu counter follows the fitted items: one after the top box.
            Assert.Equal("1", View<UserMenuView>().ItemCounterLabel.text);
            Assert.Null(View<MissingAccessoryIconOverlay>());
            // The bike is written to PlayerPrefs under the model's key as soon as it changes, with
            // no quit needed.
            Assert.Contains("at_topbox", PlayerPrefs.GetString("MyBike_AfricaTwin-2019"));

            // Heated grips need their harness (asked first) and have no part in the bike's prefab: the icon tells.
            Category("comfort");
            Click(Row("comfort", "at_heated_grips").AddButton);
            // Yes fits both, and Fitted lists them in ordinal order, so the harness comes before
            // the grips and the top box stays.
            Assert.Equal("This item needs Grip heater harness. Add both?", Answer("Yes"));
            Assert.Equal("at_grip_harness at_heated_grips at_topbox", Fitted);
            Assert.NotNull(View<MissingAccessoryIconOverlay>());

            // Another category takes the icon away; opening the fitted grips' row brings it back.
            Category("luggage");
            Assert.Null(View<MissingAccessoryIconOverlay>());
            Category("comfort");
            // Clicking the row itself, not its add button, selects the fitted item, and that
            // brings the icon back.
            Click(Row("comfort", "at_heated_grips").GetComponent<Button>());
            Assert.NotNull(View<MissingAccessoryIconOverlay>());

            Category("luggage");
            Click(Row("luggage", "at_topbox").AddButton);
            Assert.Equal("at_grip_harness at_heated_grips", Fitted);
            Assert.Equal("ADD", Row("luggage", "at_topbox").AddButton.GetComponentInChildren<Text>().text);
            // Counts only BikeItemChanged entries, though Listen records by key.
            Assert.Equal(3, theSeen.Count(s => s.Key == "BikeItemChanged"));
            Assert.Contains("event Configurator AddPart=AT-2019-STD | at_topbox", Analytics());
            // Equal with a count of one checks the removal is logged exactly once for one click.
            Assert.Equal(1, Analytics().Count(l => l == "event Configurator RemovePart=AT-2019-STD | at_topbox"));
        }

        [Fact]
        public void AnIncompatibleAccessoryAsksAndTheAnswerDecides()
        {
            Begin();
            // Panel calls the configure panel directly, so no landscape, menu or category is
            // needed to fit items.
            Panel.AddAccessory("at_seat_low");
            // Two frames let the first seat settle as fitted, so the second add meets it and asks.
            Frames(2);
            Panel.AddAccessory("at_seat_high");
            // No keeps the seat that was fitted and does not fit the new one.
            Assert.Equal("Low seat cannot be fitted with High seat. Replace it?", Answer("No"));
            Assert.Equal("at_seat_low", Fitted);
            // The same add asks the same question again; Yes swaps the low seat for the high one.
            Panel.AddAccessory("at_seat_high");
            Answer("Yes");
            Assert.Equal("at_seat_high", Fitted);
            // Plain accessories of other categories go on together, without a question.
            Panel.AddAccessory("at_topbox");
            Frames(2);
            // A null panel shows that no question was asked.
            Assert.Null(View<NotificationsPanel>());
            Assert.Equal("at_seat_high at_topbox", Fitted);
        }

        [Fact]
        public void ARequiredAccessoryIsAddedWithItsItemAndTakesItsDependantsAway()
        {
            Begin();
            // Without the harness fitted, the grips ask to bring it; No fits neither, so Fitted is
            // the empty string.
            Panel.AddAccessory("at_heated_grips");
            Answer("No");
            Assert.Equal("", Fitted);
            Panel.AddAccessory("at_grip_harness");
            // With the harness already fitted, the grips go on with no question.
            Panel.AddAccessory("at_heated_grips");
            Frames(2);
            Assert.Null(View<NotificationsPanel>());
            Assert.Equal("at_grip_harness at_heated_grips", Fitted);
            // Removing an item others depend on asks first; No keeps both, and Yes below takes the
            // grips away with the harness.
            Panel.RemoveAccessory("at_grip_harness");
            Assert.Equal("Other items need this one and will be removed with it.", Answer("No"));
            Assert.Equal("at_grip_harness at_heated_grips", Fitted);
            Panel.RemoveAccessory("at_grip_harness");
            Answer("Yes");
            Assert.Equal("", Fitted);
        }

        [Fact]
        public void APackFitsItsAccessoriesAndGoesAsAWhole()
        {
            Begin();
            Panel.AddAccessory("at_seat_low");
            var theSeen = Listen("BikeItemChanged");
            // The pack adds its top box and side cases next to the seat fitted on its own, and its
            // ID follows the bar in Fitted.
            Panel.AddPack("at_pack_comfort");
            Frames(2);
            Assert.Equal("at_seat_low at_sidecases at_topbox | at_pack_comfort", Fitted);
            // Single: the whole pack arrives as one BikeItemChanged, not one per accessory.
            Assert.Single(theSeen);
            Panel.RemoveAccessory("at_topbox");
            Assert.Equal("Comfort Pack includes this item. Remove the whole pack?", Answer("No"));
            Assert.Equal("at_seat_low at_sidecases at_topbox | at_pack_comfort", Fitted);
            // Yes takes the pack and each of its accessories away, leaving only the seat that was
            // fitted on its own.
            Panel.RemoveAccessory("at_topbox");
            Answer("Yes");
            Assert.Equal("at_seat_low", Fitted);

            // Saved as my bike: the next start opens it as it was left.
            Panel.AddPack("at_pack_comfort");
            Frames(2);
            // Quit saves the preferences; the app is then started without Begin, so the saved bike
            // is not deleted and Open shows it as it was left.
            Quit();
            _App.Start();
            Open();
            Assert.Equal("at_seat_low at_sidecases at_topbox | at_pack_comfort", Fitted);
        }

        [Fact]
        public void AKitFitsItsItemsWhichItsListsDoNotOffer()
        {
            Begin();
            Landscape();
            Click(View<UserMenuView>().transform, "ConfigureButton");
            Category("protection");
            // The protection list offers only the kit, not the engine guard and hand guards it
            // brings.
            Assert.Equal(new[] { "at_kit_protection" }, Rows("protection").Select(r => r.ID));
            Panel.AddAccessory("at_topbox");
            Click(Row("protection", "at_kit_protection").AddButton);
            // The kit fits its own items next to the top box already on the bike.
            Assert.Equal("at_engineguard at_handguards at_kit_protection at_topbox", Fitted);
            // The same button, now a removal, takes the kit and its items off and leaves the top
            // box.
            Click(Row("protection", "at_kit_protection").AddButton);
            Assert.Equal("at_topbox", Fitted);
        }

        [Fact]
        public void AnAccessoryOfAnIncompatibleVariantIsNeitherOfferedNorFitted()
        {
            Begin();
            // LoadBike switches to the other variant; RunUntil runs frames until the bike reports
            // that variant's ID.
            Send("LoadBike", "AT-2019-DCT");
            Engine.RunUntil(() => Bike.Variant.ID == "AT-2019-DCT");
            Landscape();
            Click(View<UserMenuView>().transform, "ConfigureButton");
            Category("luggage");
            // The side cases are not offered for this variant, so the luggage list keeps only the
            // top box.
            Assert.Equal(new[] { "at_topbox" }, Rows("luggage").Select(r => r.ID));
            Panel.AddPack("at_pack_comfort");
            Frames(2);
            // The same pack that fits top box and side cases on the standard variant fits only the
            // top box here, though the pack itself is recorded.
            Assert.Equal("at_topbox | at_pack_comfort", Fitted);
        }

        [Fact]
        public void PackDetailsPreviewThePartsAndFitThePack()
        {
            Begin();
            Landscape();
            var theBike = Object.FindObjectOfType<ModelController>().BikeInstance.transform;
            // Lists which of the two part objects in the bike's instance are active, in a fixed
            // order, so a preview of the pack reads "AT_Topbox AT_Sidecases".
            Func<string> theParts = () => string.Join(" ", new[] { "AT_Topbox", "AT_Sidecases" }.Where(n => theBike.Find(n).gameObject.activeSelf));
            Assert.Equal("", theParts());
            Panel.SelectPack("at_pack_comfort");
            Frames(5);
            Assert.Equal(ApplicationState.ConfigurePacksDetail, State);
            var theDetails = View<PacksDetailsView>();
            // One string of the item titles in the details, then the pack price and the add
            // button's caption.
            Assert.Equal("TOP BOX SIDE CASES £999.00 ADD", string.Join(" ", theDetails.ParentTransform.GetComponentsInChildren<Text>().Select(t => t.text))
                + " " + theDetails.Price.GetComponent<Text>().text + " " + theDetails.AddButton.GetComponentInChildren<Text>().text);
            // Selecting a pack shows its parts on the bike while nothing is fitted yet.
            Assert.Equal("AT_Topbox AT_Sidecases", theParts());
            Assert.Equal("", Fitted);

            // An item of the pack opens the overlay, which pages through the pack.
            Click(theDetails.ParentTransform.GetComponentsInChildren<Button>()[1]);
            var theOverlay = View<PacksDetailsOverlayView>();
            Func<string> thePage = () => theOverlay.CurentPositionText.text + "/" + theOverlay.MaxPositionText.text + " "
                + string.Join(" ", theOverlay.ContentContainer.GetComponentsInChildren<PacksDetailsOverlayItemRenderer>().Select(r => r.Title));
            Assert.Equal("2/2 SIDE CASES", thePage());
            // Right from the last page goes round to the first.
            Click(theOverlay.transform, "Right");
            Assert.Equal("1/2 TOP BOX", thePage());
            Click(theOverlay.transform, "Close");
            Assert.Null(View<PacksDetailsOverlayView>());

            // Back lists the packs, and the preview goes; a pack opens its details again.
            Click(GameObject.Find("BackButton").GetComponent<Button>());
            Assert.Equal(ApplicationState.ConfigurePacksList, State);
            // Leaving the details removes the preview, since nothing is fitted.
            Assert.Equal("", theParts());
            var theRow = View<PacksListView>().ParentTransform.Find("COMFORT PACK");
            // A pack row, found by its title, shows title, item count and price in three texts
            // under its layout.
            Assert.Equal("COMFORT PACK 2 ITEMS £999.00", string.Join(" ", new[] { "Layout/Title", "Layout/DetailsLayout/Details", "Layout/DetailsLayout/Price" }.Select(n => theRow.Find(n).GetComponent<Text>().text)));
            Click(theRow.GetComponent<Button>());
            Assert.Equal(ApplicationState.ConfigurePacksDetail, State);
            Assert.Equal("AT_Topbox AT_Sidecases", theParts());

            Click(View<PacksDetailsView>().AddButton);
            Assert.Equal("at_sidecases at_topbox | at_pack_comfort", Fitted);
            Assert.Equal("REMOVE", View<PacksDetailsView>().AddButton.GetComponentInChildren<Text>().text);
            GoTo(ApplicationState.Explore);
            // After the pack is fitted, the parts stay shown in Explore, now as fitted parts
            // rather than a preview.
            Assert.Equal("AT_Topbox AT_Sidecases", theParts());
        }

        // ---- Prices and shop list

        [Fact]
        public void TheShopListSumsTheBikeAndItsItems()
        {
            Begin();
            ((ColorSelectorMediator)Facade.RetrieveMediator(ColorSelectorMediator.NAME)).ColorSelector.ColorSelected("NH-B53");
            Panel.AddPack("at_pack_comfort");
            Panel.AddAccessory("at_kit_protection");
            Panel.AddAccessory("at_seat_low");
            Landscape();
            // The counter is 3 for the pack, the kit and the seat, though six accessories are
            // fitted.
            Assert.Equal("3", View<UserMenuView>().ItemCounterLabel.text);
            Click(View<UserMenuView>().transform, "ShopListButton");
            Assert.Equal(ApplicationState.ShopList, State);
            var theList = View<ShopList>();
            // The total is the bike plus each item: 14,199 + 999 + 449 + 249 = 15,896; the colour
            // row shows the bike's price but adds nothing to the total.
            Assert.Equal("AFRICA TWIN £14,199.00 | Matte Black £14,199.00 | £15,896.00",
                theList.BikeTitle.text + " " + theList.BikePrice.text + " | " + theList.ColorTitle.text + " " + theList.ColorPrice.text + " | " + theList.TotalPrice.text);
            // Only the item rows, in the order they were added, read by ShopRows.
            Assert.Equal(new[] { "Comfort Pack £999.00 REMOVE", "Protection Kit £449.00 REMOVE", "Low seat £249.00 REMOVE" }, ShopRows(theList));

            // A row takes its item off the bike and stays, to be added back.
            Click(theList.transform.Find("at_seat_low").GetComponent<Button>());
            Assert.Equal("at_engineguard at_handguards at_kit_protection at_sidecases at_topbox | at_pack_comfort", Fitted);
            Assert.Equal("Low seat £249.00 ADD", ShopRows(View<ShopList>())[2]);
            // Without the seat the total drops to 15,896 − 249 = 15,647; the next click on the
            // same row fits the seat again and the total comes back.
            Assert.Equal("£15,647.00", theList.TotalPrice.text);
            Click(View<ShopList>().transform.Find("at_seat_low").GetComponent<Button>());
            Assert.Equal("£15,896.00", theList.TotalPrice.text);

            Click(theList.transform, "CloseButton");
            Assert.Equal(ApplicationState.Explore, State);
            // Opening the list logs its screen and the AddToBasket event.
            Assert.Contains("screen ITEMS ()", Analytics());
            Assert.Contains("event Configurator AddToBasket=AT-2019-STD", Analytics());
        }

        [Fact]
        public void PricesAreFormattedForTheMarket()
        {
            // As the country settings set it, before a bike is opened.
            _App.Start();
            Proxy<LocalizationProxy>(LocalizationProxy.NAME).Market = "de-DE";
            // Waits until the German texts are loaded and the model list has its three models
            // again.
            Engine.RunUntil(() => Proxy<LocalizationProxy>(LocalizationProxy.NAME).GetText("APP_CTA_DEALER") == "Händler finden" && Proxy<BikeProxy>(BikeProxy.NAME).Models.Count == 3, 30);
            try {
                PlayerPrefs.DeleteKey("MyBike_AfricaTwin-2019");
                Open();
                Panel.AddAccessory("at_topbox");
                Frames(2);
                var thePricing = Proxy<PricingProxy>(PricingProxy.NAME);
                // German format, dot for thousands, comma for decimals and the sign after: bike
                // 13,999 plus top box 399 makes 14,398.
                Assert.Equal("13.999,00 € 14.398,00 €", thePricing.BikePriceFormatted + " " + thePricing.TotalPriceFormatted);
                Landscape();
                Click(View<UserMenuView>().transform, "ShopListButton");
                // A colour with no price of its own costs the variant's.
                Assert.Equal("Grand-Prix-Rot 13.999,00 € | Topcase 399,00 € ENTFERNEN", View<ShopList>().ColorTitle.text + " " + View<ShopList>().ColorPrice.text + " | " + ShopRows(View<ShopList>()).Single());
            }
            finally {
                // Goes back to the range menu, restores the British market and waits for the
                // English text, as every other fact of the shared App expects English captions and
                // pound prices.
                GoTo(ApplicationState.RangeMenu);
                Proxy<LocalizationProxy>(LocalizationProxy.NAME).Market = "en-GB";
                Engine.RunUntil(() => Proxy<LocalizationProxy>(LocalizationProxy.NAME).GetText("APP_CTA_DEALER") == "Find a dealer", 30);
            }
        }

        // ---- Dealer / test-ride links

        [Fact]
        public void LinksOpenOnlyAfterTheUserAgrees()
        {
            Begin();
            Landscape();
            Click(View<UserMenuView>().transform, "TestRideButton");
            Assert.Equal("LEAVE THE APP", View<NotificationsPanel>().notificationsTitleText.text);
            // No leaves the app and opens nothing.
            Answer("No");
            Assert.Empty(Application.OpenedURLs);
            Click(View<UserMenuView>().transform, "TestRideButton");
            Answer("Yes");
            Click(View<UserMenuView>().transform, "ShopListButton");
            Click(View<ShopList>().transform, "DealerButton");
            Answer("Yes");
            Click(View<ShopList>().transform, "CloseButton");
            Click(View<UserMenuView>().transform, "ConfigureButton");
            Click(View<UserMenuView>().transform, "DealerButton");
            Answer("Yes");
            // The campaign value names the screen the link came from: the user menu, the shop list
            // (ItemList) and the configure menu.
            const string Tracking = "&utm_source=Bike_Configurator&utm_medium=MC_App&utm_campaign=";
            Assert.Equal(new[] {
                "http://127.0.0.1:8642/links/test-ride?model=AfricaTwin-2019" + Tracking + "Menu",
                "http://127.0.0.1:8642/links/dealer?model=AfricaTwin-2019" + Tracking + "ItemList",
                "http://127.0.0.1:8642/links/dealer?model=AfricaTwin-2019" + Tracking + "Configurator" }, Application.OpenedURLs);
            // TestRide is logged on both clicks, the refused one included, so events follow the
            // button and not the opened link; each of these events carries the ShopList label
            // whichever screen sent it.
            Assert.Equal(new[] { "event TestRide ShopList=AT-2019-STD", "event TestRide ShopList=AT-2019-STD", "event FindDealer ShopList=AT-2019-STD", "event FindDealer ShopList=AT-2019-STD" },
                Analytics().Where(l => l.StartsWith("event TestRide") || l.StartsWith("event FindDealer")));
        }

        [Fact]
        public void TheRangeMenuDealerLinkNamesNoModelAndADigitsLinkIsAPhoneNumber()
        {
            // No bike is open, so the dealer link of the range menu carries no model and the Menu
            // campaign.
            _App.Start();
            View<RangeMenuView>().OnClick("DEALER");
            Answer("Yes");
            Assert.Equal("http://127.0.0.1:8642/links/dealer?utm_source=Bike_Configurator&utm_medium=MC_App&utm_campaign=Menu", Application.OpenedURLs.Single());

            var theFeeds = CopyOfFeeds();
            var theCopy = Path.Combine(theFeeds, "api", "products", "v1", "en-GB", "app-content");
            // Replaces the dealer link in the copied content feed with a string of digits only.
            File.WriteAllText(theCopy, File.ReadAllText(theCopy).Replace("\"http://127.0.0.1:8642/links/dealer\"", "\"0800123456\""));
            // A second app reads the edited feeds and is disposed at the end of the block.
            using (var theApp = new BikesApp(theFeeds)) {
                theApp.Start();
                View<RangeMenuView>().OnClick("DEALER");
                Answer("Yes");
                Assert.Equal("tel://0800123456", Application.OpenedURLs.Single());
            }
        }

        // ---- Share

        [Fact]
        public void ShareFromARSendsTheScreenshotToTheChosenApp()
        {
            Begin();
            StartAR();
            // The photo button opens the share dialog with a screenshot of the portrait screen,
            // 1080x1920, and hides the AR ground plane UI while it is open.
            Click(GameObject.Find("ARShareButton").GetComponent<FadeButton>());
            var theDialog = View<ShareDialog>();
            Assert.Equal(new Vector2(1080, 1920), new Vector2(theDialog.Texture.width, theDialog.Texture.height));
            Assert.Null(Object.FindObjectOfType<GroundPlaneUI>());

            // Calls records each Java call as text; it is cleared before each share button so the
            // asserts see only that button's calls.
            AndroidJavaObject.Calls.Clear();
            Click(theDialog.transform, "FacebookButton");
            Assert.Contains("android.content.Intent.setType(image/*)", AndroidJavaObject.Calls);
            Assert.Contains(AndroidJavaObject.Calls, c => c.StartsWith("android.content.Intent.putExtra(, androidx.core.content.FileProvider.getUriForFile("));
            Assert.Equal("com.unity3d.player.UnityPlayer.currentActivity.startActivity(android.content.Intent.createChooser(android.content.Intent, Share using:))", AndroidJavaObject.Calls.Last());
            // FF D8 is the JPEG start-of-image marker; the saved screenshot must also load back at
            // the screen size.
            var theShot = File.ReadAllBytes(Path.Combine(Application.temporaryCachePath, "screenshot.jpg"));
            var theImage = new Texture2D(2, 2);
            Assert.True(theShot[0] == 0xFF && theShot[1] == 0xD8 && theImage.LoadImage(theShot));
            Assert.Equal("1080x1920", theImage.width + "x" + theImage.height);

            AndroidJavaObject.Calls.Clear();
            Click(theDialog.transform, "EmailButton");
            // The email share adds the hashtag text as an extra.
            Assert.Contains("android.content.Intent.putExtra(, #bikes)", AndroidJavaObject.Calls);
            AndroidJavaObject.Calls.Clear();
            Click(theDialog.transform, "PhotoLibraryButton");
            Assert.Contains(AndroidJavaObject.Calls, c => c.EndsWith("startActivity(android.content.Intent.createChooser(android.content.Intent, Share using:))"));

            Click(theDialog.transform, "CloseButton");
            // Twenty frames for the dialog to close and the AR UI to return.
            Frames(20);
            Assert.Null(View<ShareDialog>());
            Assert.NotNull(Object.FindObjectOfType<GroundPlaneUI>());
            // From the photo on: the share screen, one event per share button, then back to the AR
            // screen.
            Assert.Equal(new[] { "event Configurator Take Photo=AT-2019-STD", "screen SCREEN_SHARE ()", "event Configurator ShareBikeFacebook=AT-2019-STD",
                "event Configurator ShareBikeEmail=AT-2019-STD", "event Configurator ShareBikeSave=AT-2019-STD", "screen AR ()" },
                Analytics().SkipWhile(l => !l.Contains("Take Photo")));
        }

        [Fact]
        public void ShareFromTheShopListOnABigScreenKeepsTheImageWithin2048Pixels()
        {
            Begin();
            // A bigger screen: the screenshot is scaled so its longer side is 2048, and 1440 ×
            // 2048 / 2560 = 1152.
            Screen.width = 2560;
            Screen.height = 1440;
            Engine.RunUntil(() => State == ApplicationState.Explore && View<UserMenuView>() != null);
            Click(View<UserMenuView>().transform, "ShopListButton");
            Click(View<ShopList>().transform, "ShareButton");
            var theDialog = View<ShareDialog>();
            Assert.Equal("2048x1152", theDialog.Texture.width + "x" + theDialog.Texture.height);
            Click(theDialog.transform, "DefaultappButton");
            Assert.Contains("android.content.Intent.putExtra(, #bikes)", AndroidJavaObject.Calls);
        }

        // ---- AR

        [Fact]
        public void ARStartsFromTheButtonFollowsTheMarkerAndStopsBackToExplore()
        {
            Begin();
            var theSeen = Listen("ARStarted", "ARMarkerFound", "ARMarkerLost", "ARStopped");
            StartAR();
            Frames(30);
            Assert.Equal(ApplicationState.AR, State);
            Assert.True(VuforiaBehaviour.Instance.enabled);
            Assert.Equal(InteractionMode.ARGyro, ViewController.InteractionMode);
            // Starting AR asks for the camera permission, which is granted by default.
            Assert.True(UniAndroidPermission.IsPermitted(AndroidPermission.CAMERA));

            var theMarker = Object.FindObjectOfType<TrackableBehaviour>();
            // A tracked marker switches to marker mode; losing its pose goes back to gyro mode.
            theMarker.SetStatus(TrackableBehaviour.Status.TRACKED);
            Assert.Equal(InteractionMode.ARMarker, ViewController.InteractionMode);
            theMarker.SetStatus(TrackableBehaviour.Status.NO_POSE);
            Assert.Equal(InteractionMode.ARGyro, ViewController.InteractionMode);

            Click(GameObject.Find("StopARButton").GetComponent<FadeButton>());
            Engine.RunUntil(() => theSeen.Any(s => s.Key == "ARStopped"));
            Assert.Equal(ApplicationState.Explore, State);
            Assert.False(VuforiaBehaviour.Instance.enabled);
            Assert.Equal(new[] { "ARStarted", "ARMarkerFound", "ARMarkerLost", "ARStopped" }, theSeen.Select(s => s.Key));
            // The first three analytics lines that contain AR, in order.
            Assert.Equal(new[] { "event Configurator AR=AT-2019-STD", "screen AR ()", "event Configurator ARStart=AT-2019-STD" },
                Analytics().Where(l => l.Contains("AR")).Take(3));
            Assert.Contains(Analytics(), l => l.StartsWith("event Configurator ARTime="));
            Assert.Contains("event Configurator ARStop=AT-2019-STD", Analytics());

            // Started again, Vuforia is initialised again and the marker is reported once.
            theSeen.Clear();
            StartAR();
            Object.FindObjectOfType<TrackableBehaviour>().SetStatus(TrackableBehaviour.Status.TRACKED);
            Assert.Equal(new[] { "ARStarted", "ARMarkerFound" }, theSeen.Select(s => s.Key));
        }

        [Fact]
        public void ARWithTheCameraRefusedLeavesTheBikeInExplore()
        {
            Begin();
            var theSeen = Listen("ShowAR", "ARStarting", "ARStarted");
            // With the camera refused, AR neither shows nor starts and the bike stays in Explore.
            UniAndroidPermission.Allow = false;
            Click(GameObject.Find("StartARButton").GetComponent<FadeButton>());
            Frames(40);
            Assert.Equal(ApplicationState.Explore, State);
            Assert.Empty(theSeen);
            Assert.False(VuforiaBehaviour.Instance.enabled);
            Assert.False(UniAndroidPermission.IsPermitted(AndroidPermission.CAMERA));

            // The permission is allowed again for the facts that follow, and AR starts once it is.
            UniAndroidPermission.Allow = true;
            StartAR();
        }

        [Fact]
        public void LeavingWhileARStartsStopsIt()
        {
            Begin();
            var theSeen = Listen("ARStarting", "ARStarted", "ARStopped");
            // Only two frames after the click, so AR is still starting: ARStarting is seen but not
            // ARStarted.
            Click(GameObject.Find("StartARButton").GetComponent<FadeButton>(), 2);
            Assert.Equal("ARStarting", theSeen.Single().Key);
            Click(GameObject.Find("BackButton").GetComponent<Button>());
            Frames(40);
            Assert.NotEqual(ApplicationState.AR, State);
            // Back while starting stops AR: ARStopped follows ARStarting and ARStarted never
            // comes.
            Assert.Equal(new[] { "ARStarting", "ARStopped" }, theSeen.Select(s => s.Key));
            Assert.False(VuforiaBehaviour.Instance.enabled);
        }

        // ---- Analytics

        [Fact]
        public void AnalyticsFollowTheScreensAndTheChanges()
        {
            Begin();
            Landscape();
            Click(View<UserMenuView>().transform, "ConfigureButton");
            Category("luggage");
            Click(Row("luggage", "at_sidecases").AddButton);
            Click(View<UserMenuView>().transform, "ShopListButton");
            // The log without its AppStats lines, from the first Configure event on.
            Assert.Equal(new[] { "event Configurator Configure=AT-2019-STD", "screen CONFIG ()", "screen LUGGAGE ()", "event Configurator LUGGAGE=AT-2019-STD",
                "event Configurator AddPart=AT-2019-STD | at_sidecases", "event Configurator AddToBasket=AT-2019-STD", "screen ITEMS ()" },
                Analytics().Where(l => !l.Contains("AppStats")).SkipWhile(l => !l.Contains("Configure=")));
        }

        // ---- helpers

        /// <summary>A fresh start with no saved bike, the Africa Twin open in Explore and the analytics log emptied.</summary>
        void Begin()
        {
            _App.Start();
            PlayerPrefs.DeleteKey("MyBike_AfricaTwin-2019");
            Open();
            // Cleared under the lock on Logged, which Analytics also takes to read it.
            lock (FirebaseAnalytics.Logged) FirebaseAnalytics.Logged.Clear();
        }

        // As the bike list does with SELECT: downloads the bike's bundle, then selects the downloaded model.
        static void Open(string aId = "AfricaTwin-2019")
        {
            var theModel = Model(aId);
            // A model whose bundle is not loaded yet is downloaded first; a download error is
            // thrown from the callback, which fails the fact.
            if (!theModel.AssetBundleLoaded) {
                bool theDone = false;
                Proxy<AssetBundlesProxy>(AssetBundlesProxy.NAME).GetAsset(theModel.AssetBundleName, () => theDone = true, e => throw e);
                Engine.RunUntil(() => theDone);
                // Then the download is announced, as the bike list does after its own download.
                Send("AssetBundleDownloaded", theModel.AssetBundleName);
            }
            Send("SelectModel", theModel);
            // Waits until Explore has the bike in the proxy and its instance in the scene.
            Engine.RunUntil(() => State == ApplicationState.Explore && Bike != null && Object.FindObjectOfType<ModelController>().BikeInstance != null);
        }

        // The phone turned to landscape; the Explore onboarding it brings up the first time is skipped.
        static void Landscape()
        {
            Screen.width = 1920;
            Screen.height = 1080;
            Engine.RunUntil(() => State == ApplicationState.Explore && View<UserMenuView>() != null);
        }

        static void StartAR()
        {
            // Clicks with the default frames, then runs on until the state is AR.
            Click(GameObject.Find("StartARButton").GetComponent<FadeButton>());
            Engine.RunUntil(() => State == ApplicationState.AR);
        }

        static BikeVO Bike { get { return Proxy<BikeProxy>(BikeProxy.NAME).Bike; } }

        /// <summary>The fitted accessories by ID, then the pack.</summary>
        static string Fitted
        {
            // Ordinal order so the string does not depend on culture or fitting order; for example
            // "at_seat_high at_topbox", or "at_topbox | at_pack_comfort" with a pack, or "" when
            // nothing is fitted.
            get { return string.Join(" ", Bike.Accessories.Select(a => a.ID).OrderBy(i => i, StringComparer.Ordinal)) + (Bike.Pack == null ? "" : " | " + Bike.Pack.ID); }
        }

        static ConfigurePanelView Panel { get { return ((ConfigureMediator)Facade.RetrieveMediator(ConfigureMediator.NAME)).ConfigurationView; } }

        static ViewController ViewController { get { return Mediated<ViewController>(ViewControllerMediator.NAME); } }

        static void Category(string aID)
        {
            // Single: exactly one menu item must have this category ID.
            Click(View<ConfigureMenuView>().GetComponentsInChildren<ConfigureMenuViewItem>().Single(i => i.CategoryID == aID).GetComponent<Button>());
        }

        static ConfigureListViewItem[] Rows(string aCategory)
        {
            // The list of a category is the ConfigureListView named as the category ID; there must
            // be exactly one.
            return Object.FindObjectsOfType<ConfigureListView>().Single(l => l.name == aCategory).ParentTransform.GetComponentsInChildren<ConfigureListViewItem>();
        }

        static ConfigureListViewItem Row(string aCategory, string aID) { return Rows(aCategory).Single(r => r.ID == aID); }

        static List<string> ShopRows(ShopList aList)
        {
            // Only item rows have an Action child, so buttons such as Close or Share are left out;
            // each row reads as title, price and action, as in "Low seat £249.00 ADD".
            return aList.GetComponentsInChildren<Button>().Where(b => b.transform.Find("Action") != null)
                .Select(b => string.Join(" ", new[] { "Title", "Price", "Action" }.Select(n => b.transform.Find(n).GetComponent<Text>().text))).ToList();
        }

        static void Click(Transform aView, string aButton) { Click(aView.Find(aButton).GetComponent<Button>()); }

        // A click reaches only a button that is shown and interactable.
        static void Click(Button aButton, int aFrames = 15)
        {
            // A hidden or disabled button fails the fact with its name instead of being clicked.
            Assert.True(aButton.gameObject.activeInHierarchy && aButton.interactable, aButton.name + " is not clickable");
            aButton.onClick.Invoke();
            // Fifteen frames by default for the program to react; a smaller count catches it
            // mid-way.
            Frames(aFrames);
        }

        // The user quits: the player saves the preferences.
        static void Quit()
        {
            Application.Quit();
            EnginePlayer.Run(0);
        }

        /// <summary>Answers the confirmation panel shown; gives the question it asked.</summary>
        static string Answer(string aButton)
        {
            var thePanel = View<NotificationsPanel>();
            Assert.NotNull(thePanel);
            // Read before the click, since answering closes the panel.
            var theQuestion = thePanel.notificationsBodyText.text;
            Click(thePanel.transform, aButton);
            return theQuestion;
        }

        /// <summary>
        /// A copy taken under the lock, so the caller can filter it while the log keeps growing.
        /// </summary>
        static List<string> Analytics() { lock (FirebaseAnalytics.Logged) return FirebaseAnalytics.Logged.ToList(); }
    }
}

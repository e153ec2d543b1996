/*
 * Drives the started Bikes program through its menus the way a player would and checks what each
 * step shows, saves and sends. xUnit builds one App fixture for the whole class, so every test
 * shares its rewritten feed copy and its helpers, while each Launch gets a new data folder. Tests
 * press buttons by calling their onClick handlers directly and let the program run with Frames or
 * Engine.RunUntil. They watch notifications through Listen, raise them through Send, and read
 * results from views, proxies and PlayerPrefs. The static helpers at the end chain these steps
 * into routes such as opening the catalogue or a bike, and each waits until its target view is up
 * before returning.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Lorneren.Bikes.Model.Enums;
using Lorneren.Bikes.Model.Proxies;
using Lorneren.Bikes.Model.Proxies.ProductData;
using Lorneren.Bikes.View.Components;
using Lorneren.Core.Model.Enums;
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
    /// Bikes menu jobs through the started program: settings and market, terms, accessory catalogue, video gallery,
    /// onboarding, dialog / busy indicator / blocker / rotate hint. Each test launches Bikes afresh on a data
    /// folder of its own, against a copy of the feeds whose image and video URLs name this fixture's server.
    /// </summary>
    public class BikesMenuTests : IClassFixture<BikesMenuTests.App>
    {
        /// <summary>
        /// One instance is shared by every test in the class, so any change it makes to the feed
        /// copy must be undone before the next test reads the files.
        /// </summary>
        public class App : BikesApp
        {
            public App() : base(CopyOfFeeds())
            {
                // Searches all subfolders and rewrites every text file so its fixed base URL
                // becomes Feeds. The .png and .mp4 files are skipped because a read and rewrite as
                // text could alter their bytes.
                foreach (var theFile in Directory.GetFiles(FeedFolder, "*", SearchOption.AllDirectories).Where(f => !f.EndsWith(".png") && !f.EndsWith(".mp4")))
                    File.WriteAllText(theFile, File.ReadAllText(theFile).Replace("http://127.0.0.1:8642/", Feeds));
            }

            /// <summary>
            /// Launches Bikes on a new data folder (or the one given) and runs it to the state given: with --skip-onboarding
            /// (the player taps Skip when the onboarding shows) unless it waits for the onboarding.
            /// </summary>
            public string Launch(ApplicationState aState = ApplicationState.RangeMenu, string aData = null, bool aSkipOnBoarding = true)
            {
                // The GUID in "N" form gives a 32-character folder name of its own, so launches
                // never share saved state unless a test passes an earlier folder back in to play a
                // second run.
                aData = aData ?? Path.Combine(Data, Guid.NewGuid().ToString("N"));
                // Skipping is forced off when the target is the onboarding, since a skip would
                // move past the very state being waited for: Launch(OnBoarding) passes false,
                // Launch() passes true and Launch(RangeMenu, data, false) passes false.
                Start(aData, aState, aSkipOnBoarding && aState != ApplicationState.OnBoarding);
                Frames(20);
                // The folder is returned so a later Launch can reopen the same saved data.
                return aData;
            }

            /// <summary>Changes a feed file of the copy for the duration of a test.</summary>
            public IDisposable Feed(string aPath, Func<string, string> aChange)
            {
                // The path is relative to the copied feed folder.
                var theFile = Path.Combine(FeedFolder, aPath);
                var theText = File.ReadAllText(theFile);
                File.WriteAllText(theFile, aChange(theText));
                // The original text is captured before the write, so Dispose puts back exactly
                // what was there. Anything that must see the change, such as the launch that reads
                // the feed, has to run inside the using block, and an exception inside it still
                // restores the file.
                return new Restore(() => File.WriteAllText(theFile, theText));
            }

            /// <summary>
            /// Runs its action on each Dispose call; a second Dispose would just write the original
            /// text again.
            /// </summary>
            class Restore : IDisposable
            {
                readonly Action _Action;
                public Restore(Action aAction) { _Action = aAction; }
                public void Dispose() { _Action(); }
            }
        }

        readonly App _App;
        public BikesMenuTests(App aApp) { _App = aApp; }

        // ---- settings and market

        [Fact]
        public void ChangingTheCountryAsksBeforeClearingSavedBikesAndLoadsTheNewMarket()
        {
            // Saved in an earlier run: this run has not opened the bike's model.
            var theData = _App.Launch();
            // The bike is saved, the program quits and the same folder is launched again, so the
            // saved bike comes from an earlier run as the comment above requires.
            SaveABike();
            Application.Quit();
            EnginePlayer.Run(1);
            _App.Launch(aData: theData);
            var thePanel = OpenCountries();
            // Exactly these two markets, in this order, with en-GB active at the start.
            Assert.Equal(new[] { "International (English)", "Deutschland (Deutsch)" }, thePanel.CountryList.Items.Select(i => i.Label));
            Assert.Equal("en-GB", thePanel.GetCurrentCountry());

            // Saved bikes: the choice waits for the dialog; No moves the list back.
            var theDialog = Mediated<NotificationsPanel>("NotificationsPanelMediator");
            ClickRow(thePanel, "Deutschland (Deutsch)");
            Engine.RunUntil(() => theDialog.Visible);
            Assert.Equal("CHANGE COUNTRY", theDialog.notificationsTitleText.text);
            Assert.Equal("Your saved bikes will be removed.", theDialog.notificationsBodyText.text);
            Click(theDialog, "No");
            Frames(30);
            Assert.False(theDialog.Visible);
            // Answering No leaves the active market at en-GB.
            Assert.Equal("en-GB", thePanel.GetCurrentCountry());

            ClickRow(thePanel, "Deutschland (Deutsch)");
            Engine.RunUntil(() => theDialog.Visible);
            Click(theDialog, "Yes");
            // After Yes the saved bike is still stored: the removal and the market switch happen
            // only when the panel is closed.
            Assert.True(PlayerPrefs.HasKey("MyBike_AfricaTwin-2019"));
            // Listening starts before the close, so Assert.Single below proves the close raises
            // exactly one LocaleUpdate.
            var theUpdates = Listen("LocaleUpdate");
            Click(thePanel, "CloseSettings");
            Assert.False(PlayerPrefs.HasKey("MyBike_AfricaTwin-2019"));
            Assert.Equal("de-DE", Proxy<LocalizationProxy>(LocalizationProxy.NAME).Market);
            // The reload is done once a category carries its German name.
            Engine.RunUntil(() => Proxy<ProductDataProxy>(ProductDataProxy.NAME).BikeCategories.Values.Any(c => c.Name == "Abenteuer"));
            Assert.Single(theUpdates);
            Assert.Equal("Einstellungen", thePanel.headerText.text);
            Frames(30);
            Assert.False(thePanel.gameObject.activeSelf);

            // Prices in the new market's format.
            Click(View<SettingsMenuView>(), "CloseSettings");
            Engine.RunUntil(() => State == ApplicationState.RangeMenu);
            var theCatalogue = OpenCatalogue();
            // The comma decimal shows the German number format on the first item's price.
            Assert.StartsWith("399,00", theCatalogue.MenuItems[0].Price);
        }

        [Fact]
        public void ChoosingTheActiveCountryAgainChangesNothingAndKeepsTheSavedBikes()
        {
            _App.Launch();
            SaveABike();
            var thePanel = OpenCountries();
            var theDialog = Mediated<NotificationsPanel>("NotificationsPanelMediator");
            // Both notifications are recorded from here on, so the empty check after the first
            // click shows that picking the active market raises nothing.
            var theSeen = Listen("LocaleUpdate", "ShowNotificationPanel");
            ClickRow(thePanel, "International (English)");
            Assert.Empty(theSeen);
            // The switch to German and back to English before closing leaves one recorded
            // ShowNotificationPanel and no LocaleUpdate. The market stays en-GB and the saved bike
            // is kept, because the choice in force at close matches the active one.
            ClickRow(thePanel, "Deutschland (Deutsch)");
            Engine.RunUntil(() => theDialog.Visible);
            Click(theDialog, "Yes");
            ClickRow(thePanel, "International (English)");
            Click(thePanel, "CloseSettings");
            Frames(60);
            Assert.Equal("ShowNotificationPanel", theSeen.Single().Key);
            Assert.Equal("en-GB", Proxy<LocalizationProxy>(LocalizationProxy.NAME).Market);
            Assert.True(PlayerPrefs.HasKey("MyBike_AfricaTwin-2019"));
            Assert.False(thePanel.gameObject.activeSelf);
        }

        // ---- terms

        [Fact]
        public void TheTermsShowTheirTextAndClose()
        {
            _App.Launch();
            var theTerms = OpenTerms();
            Assert.Equal("TERMS & CONDITIONS", theTerms.titleText.text);
            // Short terms go wholly into the first text, after a leading line break and with three
            // line breaks appended, and leave the second text empty.
            Assert.Equal("\n1. The prices shown are recommended retail prices.\n2. Accessories may differ by market.\n\n\n", theTerms.bodyText1.text);
            Assert.Equal("", theTerms.bodyText2.text);
            Click(theTerms, "CloseTerms");
            Frames(30);
            Assert.False(theTerms.gameObject.activeSelf);
        }

        [Fact]
        public void LongTermsAreSplitAtALineBreakWithNothingLost()
        {
            // Each clause is 57 to 60 characters with its line break: 9 × 58 + 90 × 59 + 301 × 60
            // = 23892, plus "End." makes 23896, well over what the first text may hold.
            var theLong = string.Concat(Enumerable.Range(1, 400).Select(n => "Clause " + n + ": the prices shown are recommended retail prices.\n")) + "End.";
            // JsonConvert.ToString quotes the text and escapes its line breaks, so it can replace
            // the short terms string literal inside the JSON.
            using (_App.Feed("api/products/v1/en-GB/app-content", t => t.Replace("\"1. The prices shown are recommended retail prices.\\n2. Accessories may differ by market.\"", Newtonsoft.Json.JsonConvert.ToString(theLong))))
                _App.Launch();
            var theTerms = OpenTerms();
            // The first part, leading line break included, stays within 15001 characters.
            Assert.True(theTerms.bodyText1.text.Length <= 15001);
            // The split falls at a clause end, so no clause is cut.
            Assert.EndsWith("retail prices.", theTerms.bodyText1.text);
            Assert.EndsWith("End.\n\n\n", theTerms.bodyText2.text);
            // Rebuilds the original by dropping the first part's leading line break, restoring the
            // one line break used by the split and dropping the three trailing line breaks of the
            // second part. Equality proves no character was lost or doubled.
            Assert.Equal(theLong, theTerms.bodyText1.text.Substring(1) + "\n" + theTerms.bodyText2.text.Substring(0, theTerms.bodyText2.text.Length - 3));
        }

        // ---- accessory catalogue

        [Fact]
        public void TheCatalogueListsThePartsShowsOneAndGoesBackToTheRangeMenu()
        {
            _App.Launch();
            var theCatalogue = OpenCatalogue();
            // The unchanged feed copy has six accessories.
            Assert.Equal(6, theCatalogue.GridView.GetItems().Count);
            Assert.Equal("6 items", theCatalogue.Popup.FilterMenu.ResultsText.text);
            Engine.RunUntil(() => theCatalogue.MenuItems.All(i => i.ThumbLoaded));
            // Waits until every thumbnail is loaded, then checks that the first one's texture is 2
            // pixels wide.
            Assert.Equal(2, theCatalogue.MenuItems[0].Image.sprite.texture.width);

            // Grid cells are named after their part number text, and the cell title shows the name
            // in capitals.
            var theCell = theCatalogue.GridView.GetItemByName("Part number: 08L70-XA1");
            Assert.Equal("TOP BOX X-ADVENTURE", theCell.transform.Find("Title").GetComponent<Text>().text);
            Click(theCatalogue.GridView, theCell.name);
            Frames(30);
            var theDetails = theCatalogue.Details;
            Assert.True(theDetails.Visible);
            Assert.Equal("Top box X-Adventure / Part number: 08L70-XA1", theDetails.Title.text + " / " + theDetails.PartNumber.text);
            // The details price is the same string as that item's price in the list.
            Assert.Equal(theCatalogue.MenuItems.Single(i => i.Label == "Top box X-Adventure").Price, theDetails.Price.text);

            var theLinks = Listen("OpenExternalLink");
            // Find dealer sends OpenExternalLink with the dealer link from LinksProxy. The dialog
            // it brings up is then answered No.
            theDetails.FindDealerButton.onClick.Invoke();
            Assert.Equal(Proxy<LinksProxy>(LinksProxy.NAME).GetFindDealerLink(), theLinks.Single().Value);
            Click(Mediated<NotificationsPanel>("NotificationsPanelMediator"), "No");

            // Back closes the details first, then the catalogue.
            theCatalogue.BackButton.onClick.Invoke();
            Frames(30);
            Assert.False(theDetails.Visible);
            Assert.Equal(ApplicationState.AccessoriesCatalogue, State);
            theCatalogue.BackButton.onClick.Invoke();
            Engine.RunUntil(() => State == ApplicationState.RangeMenu);
            Frames(60);
            Assert.False(theCatalogue.gameObject.activeSelf);
        }

        [Fact]
        public void FiltersByModelCategoryAndPriceCanBeRemovedOneByOneOrAllAtOnce()
        {
            _App.Launch();
            var theCatalogue = OpenCatalogue();
            var thePopup = theCatalogue.Popup;
            theCatalogue.FilterButton.onClick.Invoke();
            Frames(30);

            // Choosing two bike models keeps only their parts: the top box and hand guards of
            // each.
            Pick(thePopup, "BikeModelsButton", "AfricaTwin-2019", "FireBlade-2019");
            Assert.Equal(new[] { "Top box Africa Twin", "Top box Fireblade", "Hand guards Africa Twin", "Hand guards Fireblade" }, Labels(theCatalogue));
            // Adding the luggage category narrows the list further, and the chips list the models
            // first, then the category label.
            Pick(thePopup, "CategoriesButton", "luggage");
            Assert.Equal(new[] { "Top box Africa Twin", "Top box Fireblade" }, Labels(theCatalogue));
            Assert.Equal(new[] { "Africa Twin", "Fireblade", "Luggage" }, Chips(theCatalogue));
            Assert.True(thePopup.FilterMenu.ClearButton.gameObject.activeSelf);
            // Picking a value already chosen toggles it off, bringing back the four items.
            Pick(thePopup, "CategoriesButton", "luggage");
            Assert.Equal(4, theCatalogue.MenuItems.Count);

            // The price bar: from 250 up; opening it again keeps the stored range where it was.
            var theBar = SetPrice(thePopup, 250f, null);
            Assert.Equal(new[] { "Top box Africa Twin", "Top box Fireblade" }, Labels(theCatalogue));
            Click(thePopup.FilterMenu.FilterButtons, "PriceButton");
            Frames(40);
            Assert.Equal(new Vector2(250f, 399f), theBar.PriceRangeSelected);
            thePopup.PriceFilter.BackButton.onClick.Invoke();
            Frames(40);
            Assert.Equal(new Vector2(250f, 0f), theCatalogue.PriceRange);

            // Chips are found by their object name, here the bike id.
            RemoveChip(theCatalogue, "FireBlade-2019");
            Assert.Equal(new[] { "Top box Africa Twin" }, Labels(theCatalogue));
            // Clear all brings back all six items and removes every chip.
            thePopup.FilterMenu.ClearButton.onClick.Invoke();
            Frames(10);
            Assert.Equal(6, theCatalogue.MenuItems.Count);
            Assert.Empty(Chips(theCatalogue));

            // After "clear all", closing the price panel brings back no earlier list choice.
            Click(thePopup.FilterMenu.FilterButtons, "PriceButton");
            Frames(40);
            thePopup.PriceFilter.BackButton.onClick.Invoke();
            Frames(40);
            Assert.Equal(6, theCatalogue.MenuItems.Count);
            // View items closes the popup.
            thePopup.ViewItemsButton.onClick.Invoke();
            Frames(60);
            Assert.False(thePopup.gameObject.activeSelf);
        }

        [Fact]
        public void APriceRangeThatMatchesNothingShowsNoItemsUntilAChipIsRemoved()
        {
            _App.Launch();
            var theCatalogue = OpenCatalogue();
            theCatalogue.FilterButton.onClick.Invoke();
            Frames(30);
            // No part costs between 250 and 350, so the chips show both bounds, the grid is empty
            // and the no-items text shows "0 items".
            SetPrice(theCatalogue.Popup, 250f, 350f);
            Assert.Equal(new[] { "> £250.00", "< £350.00" }, Chips(theCatalogue));
            Assert.Empty(theCatalogue.MenuItems);
            Assert.True(theCatalogue.NoItemsText.gameObject.activeSelf);
            Assert.Equal("0 items", theCatalogue.Popup.FilterMenu.ResultsText.text);

            // Removing the minimum chip, named "250", leaves only the upper bound, and the three
            // hand guards under 350 appear.
            RemoveChip(theCatalogue, "250");
            Assert.Equal(new[] { "Hand guards Africa Twin", "Hand guards X-Adventure", "Hand guards Fireblade" }, Labels(theCatalogue));
            Assert.False(theCatalogue.NoItemsText.gameObject.activeSelf);
        }

        [Fact]
        public void TheGridShowsAtMostFiftyPartsAndCountsThemAll()
        {
            // Builds 60 parts priced 101 to 160, all for one bike in one category. The replacement
            // ignores the old file text and swaps in a whole new feed.
            var theParts = string.Join(",", Enumerable.Range(1, 60).Select(n => "{\"partNumber\":\"P-" + n + "\",\"name\":\"Part " + n + "\",\"price\":" + (100 + n) + ",\"bikeIds\":[\"AfricaTwin-2019\"]}"));
            using (_App.Feed("api/products/v1/en-GB/accessories", t => "{\"categories\":[{\"iconType\":\"parts\",\"iconName\":\"Parts\",\"accessories\":[" + theParts + "]}]}"))
            {
                _App.Launch();
                var theCatalogue = OpenCatalogue();
                // The grid holds 50 cells while the count text still reports all 60 matches.
                Assert.Equal(50, theCatalogue.GridView.GetItems().Count);
                Assert.Equal("60 items", theCatalogue.Popup.FilterMenu.ResultsText.text);
            }
        }

        // ---- video gallery

        [Fact]
        public void TheVideoGalleryExpandsACategoryAndPlaysAVideoUntilBack()
        {
            _App.Launch();
            Click(View<RangeMenuView>(), "VIDEOS");
            var theVideos = Mediated<BikeVideosView>("BikeVideosMediator");
            Engine.RunUntil(() => State == ApplicationState.BikeVideos && theVideos.Visible);
            Frames(30);
            // Category cells are named "CAT-" plus the id, and their text is the category name in
            // capitals.
            Assert.Equal(new[] { "CAT-Adventure:ADVENTURE", "CAT-Racing:RACING" }, theVideos.GridView.GetItems().Select(i => i.name + ":" + i.transform.Find("Text").GetComponent<Text>().text));
            Assert.All(theVideos.MenuItems, i => Assert.NotNull(i.Icon));

            var theExpand = theVideos.ExpandView;
            Expand(theVideos, "CAT-Adventure");
            // Expanding a category lists its videos as cells named "VID-" plus the video id.
            Assert.Equal(new[] { "VID-vid-at", "VID-vid-xa" }, theExpand.GridView.GetItems().Select(i => i.name));
            Assert.Equal("PT2M", theExpand.GridView.GetItems()[0].transform.Find("Icon/Duration/Text").GetComponent<Text>().text);

            // Another category while one is open closes the open one first, leaving no copy of it behind.
            Expand(theVideos, "CAT-Racing");
            // Passing true to GetComponentsInChildren below also finds inactive objects, so a
            // hidden "-expand" copy would still fail the test.
            Assert.Null(theExpand.BikeVideoGridItem);
            Assert.DoesNotContain(theExpand.GetComponentsInChildren<GridViewItem>(true), i => i.name.EndsWith("-expand"));
            // With nothing left open, the second click on Racing opens it and shows its single
            // video.
            Expand(theVideos, "CAT-Racing");
            Assert.Equal(new[] { "VID-vid-fb" }, theExpand.GridView.GetItems().Select(i => i.name));

            var theSeen = Listen("OpenVideoPlayer", "VideoPlayerClosed");
            var thePlayer = Mediated<VideoPlayerView>("VideoPlayerMediator");
            Click(theExpand, "VID-vid-fb");
            Frames(5);
            // The click sends OpenVideoPlayer with the video id. The player then shows a
            // YoutubePlayer child while the gallery is hidden.
            Assert.Equal("vid-fb", theSeen.Single().Value);
            Assert.True(thePlayer.gameObject.activeSelf);
            Assert.NotNull(thePlayer.GetComponentInChildren<Alsanex.UnityLib.Video.YoutubePlayer>());
            Assert.False(theVideos.gameObject.activeSelf);
            // Back hides the player, shows the gallery again and sends VideoPlayerClosed last.
            thePlayer.BackButton.onClick.Invoke();
            Frames(5);
            Assert.False(thePlayer.gameObject.activeSelf);
            Assert.True(theVideos.gameObject.activeSelf);
            Assert.Equal("VideoPlayerClosed", theSeen.Last().Key);

            Click(theVideos, "BackToRangeButton");
            Engine.RunUntil(() => State == ApplicationState.RangeMenu);
        }

        // ---- onboarding

        [Fact]
        public void TheFirstStartShowsTheOnboardingVideoUntilSkippedAndNotAgain()
        {
            // The launch runs without the skip flag, so the onboarding stays on screen.
            var theData = _App.Launch(ApplicationState.OnBoarding);
            var theView = Mediated<OnBoardingView>("OnBoardingMediator");
            var theLayout = Layout("LayoutPortrait");
            Assert.Equal("SKIP", theLayout.SkipText.text);
            // The busy indicator is up while the video loads and goes off once it plays.
            Assert.True(Indicator.activeSelf);
            Engine.RunUntil(() => theView.videoPlayer.isPlaying && !Indicator.activeSelf);
            Engine.RunUntil(() => theLayout.Title.text == "Welcome");

            // Skip switches to the range menu at once, with no frames run, and stores the
            // onboarding1 key that marks it as seen.
            Click(theLayout, "SkipButton");
            Assert.Equal(ApplicationState.RangeMenu, State);
            Assert.True(PlayerPrefs.HasKey("ONBOARDING-onboarding1"));
            Frames(30);
            Assert.False(theView.gameObject.activeSelf);

            // Started again without the player's Skip tap, it reaches the range menu.
            _App.Launch(ApplicationState.RangeMenu, theData, false);
        }

        [Fact]
        public void AnOnboardingVideoThatCannotLoadLeavesForTheRangeMenuAndIsNotShownAgain()
        {
            // The onboarding video is pointed at a file the feed copy lacks. The launch is told to
            // reach the range menu with no skip flag, so the program must leave the onboarding by
            // itself.
            using (_App.Feed("dist/Data/4.6/onboarding/index.JSON", t => t.Replace("video/sample.mp4", "video/missing.mp4")))
            {
                _App.Launch(ApplicationState.RangeMenu, null, false);
            }
            // The failed onboarding still counts as seen, and the indicator does not stay up.
            Assert.True(PlayerPrefs.HasKey("ONBOARDING-onboarding1"));
            Assert.False(Indicator.activeSelf);
        }

        [Fact]
        public void ExploreInPortraitShowsTheRotateHintAndTheFirstTurnToLandscapeTheOnboarding()
        {
            _App.Launch(ApplicationState.OnBoarding);
            Engine.RunUntil(() => Layout("LayoutPortrait").Title.text == "Welcome");
            Click(Layout("LayoutPortrait"), "SkipButton");
            Frames(30);
            // The bike is opened in portrait, which brings up the rotate hint.
            OpenBike("ADVENTURE", "AfricaTwin-2019");
            var theHint = Mediated<RotateDeviceView>("RotateDeviceMediator");
            Assert.True(theHint.Visible);
            Assert.Equal("Rotate your device", theHint.Title.text);

            // The first turn to landscape starts the second onboarding in the landscape layout.
            Turn();
            Engine.RunUntil(() => State == ApplicationState.OnBoarding);
            var theLayout = Layout("LayoutLandscape");
            // The caption comes with the start of the video, not after its first loop.
            Engine.RunUntil(() => Mediated<OnBoardingView>("OnBoardingMediator").videoPlayer.time > 1);
            Assert.Equal("Turn the bike", theLayout.Title.text);
            Assert.False(theHint.Visible);
            // Skip returns to Explore and stores the onboarding2 key.
            Click(theLayout, "SkipButton");
            Assert.Equal(ApplicationState.Explore, State);
            Assert.True(PlayerPrefs.HasKey("ONBOARDING-onboarding2"));

            // Turning back to portrait shows the hint again. The next turn to landscape hides it
            // and stays in Explore, since the stored key keeps the onboarding from repeating.
            Turn();
            Frames(20);
            Assert.True(theHint.Visible);
            Turn();
            Frames(20);
            Assert.Equal(ApplicationState.Explore, State);
            Assert.False(theHint.Visible);
        }

        // ---- dialog, busy indicator, blocker

        [Fact]
        public void TheDialogAnswersItsHandlerAndTheIndicatorAndBlockerFollowTheirRequesters()
        {
            _App.Launch();
            var theDialog = Mediated<NotificationsPanel>("NotificationsPanelMediator");
            var theAnswers = new List<bool>();
            // A typed request takes its title, body and button texts from the notification type.
            // Yes gives the handler true.
            Send("RequestNotificationPanel", new NotificationRequestVO { NotificationType = NotificationType.RemoveBike, ResponseHandler = theAnswers.Add });
            Frames(20);
            Assert.Equal("REMOVE BIKE / Are you sure you want to remove this bike? / Yes / No", string.Join(" / ", theDialog.notificationsTitleText.text,
                theDialog.notificationsBodyText.text, theDialog.notificationsYesText.text, theDialog.notificationsNoText.text));
            Click(theDialog, "Yes");
            Frames(30);
            Assert.False(theDialog.gameObject.activeSelf);

            // A panel with texts of its own answers false on No.
            Send("ShowNotificationPanel", new NotificationVO { Title = "Title", Body = "Body", YesText = "OK", NoText = "Cancel", ResponseHandler = theAnswers.Add });
            Frames(20);
            Click(theDialog, "No");
            Frames(30);
            // A network error shows only a Close button, with No hidden, and Close answers false,
            // giving true, false, false in all.
            Send("RequestNotificationPanel", new NotificationRequestVO { NotificationType = NotificationType.NetworkError, ResponseHandler = theAnswers.Add });
            Frames(20);
            Assert.False(theDialog.NoButton.activeSelf);
            Assert.Equal("Close", theDialog.notificationsYesText.text);
            Click(theDialog, "Close");
            Assert.Equal(new[] { true, false, false }, theAnswers);

            // The indicator stays up while any requester still waits; the same id twice counts once, an unknown id does nothing.
            foreach (var theId in new[] { "A", "B", "A" }) Send("ShowActivityIndicator", theId);
            Assert.True(Indicator.activeSelf);
            foreach (var theId in new[] { "A", "C" }) Send("HideActivityIndicator", theId);
            Assert.True(Indicator.activeSelf);
            Send("HideActivityIndicator", "B");
            Assert.False(Indicator.activeSelf);

            var theBlocker = Mediated<BlockerView>("UIBlockerMediator");
            // The blocker follows the flag sent: true shows it, false hides it.
            Send("BlockViewFromInteraction", true);
            Assert.True(theBlocker.gameObject.activeSelf);
            Send("BlockViewFromInteraction", false);
            Assert.False(theBlocker.gameObject.activeSelf);
        }

        // ---- the user's way through the views

        // The onboarding layout made from the template of that name.
        static OnBoardingLayout Layout(string aTemplate)
        {
            // Templates are instantiated with Unity's "(Clone)" suffix. Without the true flag only
            // active layouts are searched, so Single throws unless exactly one active layout was
            // made from that template.
            return Mediated<OnBoardingView>("OnBoardingMediator").GetComponentsInChildren<OnBoardingLayout>().Single(l => l.name == aTemplate + "(Clone)");
        }

        /// <summary>
        /// The indicator's mediated view is the GameObject itself, so activeSelf tells whether it
        /// shows.
        /// </summary>
        static GameObject Indicator { get { return Mediated<GameObject>("ActivityIndicatorMediator"); } }

        static void Click(Component aView, string aName)
        {
            // Only active buttons are searched, and First throws if none has the name. Invoking
            // onClick directly skips raycasts and the interactable flag, so a covered or disabled
            // button still fires.
            aView.GetComponentsInChildren<Button>().First(b => b.name == aName).onClick.Invoke();
        }

        static void ClickRow(SettingsPanelView aPanel, string aLabel)
        {
            // Rows are matched by the first Text under each button, and 20 frames then pass so the
            // choice can take effect.
            aPanel.CountryList.GetComponentsInChildren<Button>().First(b => b.GetComponentInChildren<Text>().text == aLabel).onClick.Invoke();
            Frames(20);
        }

        // A bike saved as the configurator saves it, then back to the range menu.
        static void SaveABike()
        {
            OpenBike("ADVENTURE", "AfricaTwin-2019");
            // Adding the top box makes the configurator store the bike under its PlayerPrefs key,
            // which is what the wait checks for.
            Send("AddItem", "at_topbox");
            Engine.RunUntil(() => PlayerPrefs.HasKey("MyBike_AfricaTwin-2019"));
            GoTo(ApplicationState.RangeMenu);
            Frames(30);
        }

        /// <summary>
        /// Opens the settings entry named LANGUAGE and returns the country panel.
        /// </summary>
        static SettingsPanelView OpenCountries() { return OpenSettings<SettingsPanelView>("LANGUAGE", "SettingsPanelMediator"); }

        static TermsPanel OpenTerms() { return OpenSettings<TermsPanel>("TERMS", "TermsPanelMediator"); }

        // From the range menu: the settings, then the entry given, until its panel shows.
        static T OpenSettings<T>(string aEntry, string aMediator) where T : Alsanex.UnityLib.UI.BaseButtonBehavior
        {
            // T must derive from BaseButtonBehavior, which supplies the Visible flag waited on
            // below.
            Click(View<RangeMenuView>(), "OpenSettings");
            Engine.RunUntil(() => State == ApplicationState.SettingsMenu);
            Frames(20);
            Click(View<SettingsMenuView>(), aEntry);
            var thePanel = Mediated<T>(aMediator);
            Engine.RunUntil(() => thePanel.Visible);
            return thePanel;
        }

        static AccessoryCatalogueView OpenCatalogue()
        {
            Click(View<RangeMenuView>(), "ACCESSORIES");
            var theCatalogue = Mediated<AccessoryCatalogueView>("AccessoryCatalogueMediator");
            // The wait needs the catalogue state, at least one listed item and the busy indicator
            // off, so it also covers the item list loading.
            Engine.RunUntil(() => State == ApplicationState.AccessoriesCatalogue && theCatalogue.MenuItems.Count > 0 && !Indicator.activeSelf);
            Frames(30);
            return theCatalogue;
        }

        static string[] Labels(AccessoryCatalogueView aCatalogue) { return aCatalogue.MenuItems.Select(i => i.Label).ToArray(); }

        static string[] Chips(AccessoryCatalogueView aCatalogue)
        {
            // Every active Text under the options content counts, so a chip holding two texts
            // would add two entries.
            return aCatalogue.Popup.FilterMenu.FilterOptions.Content.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
        }

        // Opens a filter list, toggles the entries and goes back to the filter menu.
        static void Pick(AccessoryCataloguePopupView aPopup, string aList, params string[] aValues)
        {
            // Clicks follow one another without frames in between. Since each click toggles,
            // picking a value already chosen removes it.
            Click(aPopup.FilterMenu.FilterButtons, aList);
            Frames(40);
            foreach (var theValue in aValues) Click(aPopup.FilterList.GridView, theValue);
            aPopup.FilterList.BackButton.onClick.Invoke();
            Frames(40);
        }

        static void RemoveChip(AccessoryCatalogueView aCatalogue, string aValue)
        {
            // Transform.Find returns null when no child has that name, so a missing chip ends in a
            // NullReferenceException.
            aCatalogue.Popup.FilterMenu.FilterOptions.Content.Find(aValue).Find("Border").GetComponent<Button>().onClick.Invoke();
            Frames(10);
        }

        // Opens the price panel, drags the handles to the prices given and goes back.
        static PriceDragBar SetPrice(AccessoryCataloguePopupView aPopup, float? aMin, float? aMax)
        {
            // A null bound leaves that handle where it was.
            Click(aPopup.FilterMenu.FilterButtons, "PriceButton");
            Frames(40);
            var theBar = aPopup.PriceFilter.DragBar;
            if (aMin.HasValue) Drag(theBar, theBar.MinPriceDrag, aMin.Value);
            if (aMax.HasValue) Drag(theBar, theBar.MaxPriceDrag, aMax.Value);
            aPopup.PriceFilter.BackButton.onClick.Invoke();
            Frames(40);
            return theBar;
        }

        static void Drag(PriceDragBar aBar, RectTransform aHandle, float aPrice)
        {
            var theRect = aBar.HitArea.rect;
            // Maps the price linearly onto the bar. For a range of 0 to 400, a price of 250 gives
            // 0.625, that is 62.5% of the hit area's width from its left edge at rect.x.
            float theFraction = (aPrice - aBar.PriceRange.x) / (aBar.PriceRange.y - aBar.PriceRange.x);
            var thePoint = aBar.HitArea.TransformPoint(new Vector3(theRect.x + theFraction * theRect.width, 0f, 0f));
            // pointerEnter tells the bar which handle is pressed. The world point is used as the
            // pointer position.
            var theEvent = new PointerEventData(null) { pointerEnter = aHandle.gameObject, position = new Vector2(thePoint.x, thePoint.y) };
            // A press followed by an end of drag at the same point, with no drag steps in between.
            aBar.OnPointerDown(theEvent);
            aBar.OnEndDrag(theEvent);
        }

        static void Expand(BikeVideosView aVideos, string aCategory)
        {
            // Sixty frames let the grid settle after the category opens or closes.
            Click(aVideos, aCategory);
            Frames(60);
        }

        static void OpenBike(string aRange, string aBike)
        {
            // Goes from the range menu to the range list, then into the named range, and waits
            // until the bike list has items.
            Click(View<RangeMenuView>(), "RANGE");
            Engine.RunUntil(() => View<RangeSelectView>() != null && View<RangeSelectView>().Visible);
            Frames(30);
            Click(View<RangeSelectView>(), "RANGE-" + aRange);
            Engine.RunUntil(() => View<BikeSelectView>() != null && View<BikeSelectView>().MenuItems.Count > 0);
            Frames(30);
            Click(View<BikeSelectView>(), "SELECT-" + aBike);
            Frames(30);
            // The first selection shows the Download button. Once the asset bundle is loaded, the
            // second selection opens the bike, and UntilExplored waits for that.
            Click(View<BikeSelectView>(), "DownloadButton");
            var theModel = Model(aBike);
            Engine.RunUntil(() => theModel.AssetBundleLoaded);
            Frames(10);
            Click(View<BikeSelectView>(), "SELECT-" + aBike);
            UntilExplored(aBike);
        }
    }
}

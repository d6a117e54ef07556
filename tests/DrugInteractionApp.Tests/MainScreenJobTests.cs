using System.Text.RegularExpressions;
using AndroidDevice;
using Newtonsoft.Json.Linq;
using static DrugInteractionApp.Tests.MainScreen;

namespace DrugInteractionApp.Tests
{
    /// <summary>
    /// The main screen's jobs on the device stand-in, on the sample data of a free download (Kenya): search, a brand's
    /// details and alternatives, brand lists, history, bookmarks, the interaction checker and the ads.
    /// </summary>
    public class MainScreenJobTests
    {
        /// <summary>A suggestion row of a search bar's drop-down (its text at the font size less 2).</summary>
        static string Suggestion(string text) => "TextView ListItem \"" + text + "\" size=12sp";

        /// <summary>The rows of the brand's alternatives list, each with its count label.</summary>
        static int AlternativeRows(string screen) => Regex.Matches(screen, "alternativeInfoCountTextView").Count;

        /// <summary>
        /// Typing the single letter a must bring up five names of different kinds from the sample
        /// data: a brand with its maker, a company, a generic, a category and a content.
        /// </summary>
        [Fact]
        public async Task SearchSuggestsEachKindOfItemOpensThePickAndOffersRecentPicksOnAnEmptyBar()
        {
            using var app = await MainScreen.StartAsync();

            var screen = app.Do("type actvSearchBar a");
            foreach (var name in new[] { "Clotrava Kestrin Labs", "Kestrin Labs", "Warfarin", "Anticoagulants", "Warfarin tablets" })
                Assert.Contains(Suggestion(name), screen);

            // Open picks suggestion 0, so "Clo" opens the brand page and "Kes" the company page;
            // these two opens also become the recent picks shown on the empty bar below.
            Assert.Contains("TextView txtBrandName \"Clotrava Kestrin Labs\"", Open(app, "Clo"));
            Assert.Contains("TextView txtCompanyNameForBrand \"Kestrin Labs\"", Open(app, "Kes"));

            // Clicking the bar while it is empty lists the recent picks instead of matches.
            screen = app.Do("click actvSearchBar");
            // The pattern needs the Kestrin Labs row, then "[1]" with no other "[" in between,
            // then the Clotrava row: the latest pick comes first, and Clotrava sits at index 1,
            // which the next pick uses.
            Assert.Matches(Regex.Escape(Suggestion("Kestrin Labs")) + "[^\\[]*\\[1\\][^\\[]*" + Regex.Escape(Suggestion("Clotrava Kestrin Labs")), screen);
            Assert.Contains("TextView txtBrandName \"Clotrava Kestrin Labs\"", app.Do("pick actvSearchBar 1"));
            Assert.Empty(Device.Crashes);
        }

        /// <summary>The server's sample data with 30 more brands of Norvale Pharma whose content is Warfarin tablets (as
        /// Clotrava's) but whose categories are Analgesics and antipyretics and Over-the-counter medicine.</summary>
        static string ManyAlternatives() => TestServer.CopyOfSampleData(data =>
        {
            ((JArray)data["ItemCategories"]).Add(JObject.FromObject(new { a = 4, b = 1000001, c = 5000002, d = 2000001, e = true }));
            // n runs from 0 to 29, so the added rows use 200 + n, that is 200 to 229, and the
            // names Warfex 00 to Warfex 29; the two-digit format makes the later filter "Warfex 1"
            // match only Warfex 10 to 19.
            for (int n = 0; n < 30; n++)
            {
                ((JArray)data["Categories"]).Add(JObject.FromObject(new { a = 200 + n, b = $"Warfex {n:00}" }));
                ((JArray)data["Items"]).Add(JObject.FromObject(new { a = 200 + n, b = 6000001, c = 200 + n, d = "", e = "", f = "Tablet", g = "", h = "5 mg", i = "28 tablets", j = 4 }));
                ((JArray)data["ItemPrices"]).Add(JObject.FromObject(new { a = 200 + n, b = 200 + n, c = 1.0, d = 1.0, e = 1.0, f = false, g = 1 }));
            }
        });

        /// <summary>
        /// On ManyAlternatives, Clotrava has 31 alternatives: the 30 Warfex brands plus Thrombelle,
        /// the one alternative it has in the sample data (the nameless-brand test reaches 2 by
        /// adding one brand).
        /// </summary>
        [Fact]
        public async Task ABrandShowsItsDetailsSectionsPricesAndAlternativesThatPageFilterAndOpen()
        {
            using var app = await MainScreen.StartAsync(ManyAlternatives());

            // Opening Clotrava shows its categories and dosage, and a contraindications section
            // that starts open.
            var screen = Open(app, "Clo");
            Assert.Contains("TextView txtBrandName \"Clotrava Kestrin Labs\"", screen);
            Assert.Contains("TextView txtThrepateicCategory \"Anticoagulants\"", screen);
            Assert.Contains("TextView txtDrugCategory \"Prescription-only medicine\"", screen);
            Assert.Contains("TextView txtDosageDetails \"Tablet 1 mg; 5 mg.\"", screen);
            Assert.Contains("TextView \"Active bleeding; pregnancy.\"", screen);
            // Clicking the section heading collapses it, and a second click opens it again.
            Assert.DoesNotContain("\"Active bleeding; pregnancy.\"", app.Do("click \"Contraindications\""));
            Assert.Contains("\"Active bleeding; pregnancy.\"", app.Do("click \"Contraindications\""));

            // The price button swaps the brand details for prices, and a second click swaps them
            // back, so txtPriceInfo is gone again.
            screen = app.Do("click btnPriceInfoAndBrandInfo");
            Assert.Contains("Tablet 5 mg: 28 tablets: KES 520", screen);
            Assert.DoesNotContain("txtDosageDetails", screen);
            Assert.DoesNotContain("txtPriceInfo", app.Do("click btnPriceInfoAndBrandInfo"));

            Assert.Contains("TxtAlternativesCount \"31 alternative(s) by Warfarin tablets\"", app.Screen);
            // Only 25 of the 31 rows are laid out until the scroll view is scrolled, which loads
            // the remaining 6.
            Assert.Equal(25, AlternativeRows(app.Screen));
            Assert.Equal(31, AlternativeRows(app.Do("scroll svsearchwithalternatis")));
            // Changing the font size through the drawer redraws the list. With the slider at 80 it
            // must keep all 31 loaded rows rather than fall back to the first 25.
            app.Do("click btnDrawer");
            app.Do("click \"Font Size\"");
            Assert.Equal(31, AlternativeRows(app.Do("pick sbSizeSlider 80")));
            app.Do("click \"ok\"");
            // Filtering by therapeutic category leaves only Thrombelle, since the Warfex brands
            // have other categories; the drug category button gives the same single count.
            screen = app.Do("click buttonTherapeuticCategory");
            Assert.Contains("TxtAlternativesCount \"1 alternative(s) by Anticoagulants\"", screen);
            Assert.Contains("ListItem \"Thrombelle Norvale Pharma\"", screen);
            Assert.Contains("\"1 alternative(s) by Prescription-only medicine\"", app.Do("click buttonDrugCategory"));

            // buttonContents returns to the content filter of 31 before the search text narrows
            // it.
            app.Do("click buttonContents");
            // "Warfex 1" matches Warfex 10 to 19, so the count reads 10/31 and ten rows show;
            // Warfex 01 does not contain that text.
            screen = app.Do("type txtSearch \"Warfex 1\"");
            Assert.Contains("TxtAlternativesCount \"10/31 matched.\"", screen);
            Assert.Equal(10, AlternativeRows(screen));
            // Clicking a row opens that alternative's own page, with its own category.
            screen = app.Do("click \"Warfex 12 Norvale Pharma\"");
            Assert.Contains("TextView txtBrandName \"Warfex 12 Norvale Pharma\"", screen);
            Assert.Contains("TextView txtThrepateicCategory \"Analgesics and antipyretics\"", screen);
            Assert.Empty(Device.Crashes);
        }

        /// <summary>
        /// A brand whose name and maker are empty is still counted and shows as an empty row, so
        /// Clotrava has 2 alternatives together with Thrombelle.
        /// </summary>
        [Fact]
        public async Task ABrandWithoutANameOrMakerIsListedAmongTheAlternatives()
        {
            using var app = await MainScreen.StartAsync(TestServer.CopyOfSampleData(data =>
            {
                ((JArray)data["Categories"]).Add(JObject.FromObject(new { a = 106, b = "" }));
                ((JArray)data["Categories"]).Add(JObject.FromObject(new { a = 6000003, b = "" }));
                ((JArray)data["Items"]).Add(JObject.FromObject(new { a = 8, b = 6000003, c = 106, d = "", e = "", f = "Tablet", g = "", h = "5 mg", i = "28 tablets", j = 2 }));
                ((JArray)data["ItemPrices"]).Add(JObject.FromObject(new { a = 14, b = 8, c = 1.0, d = 1.0, e = 1.0, f = false, g = 1 }));
            }));

            var screen = Open(app, "Clo");
            Assert.Contains("TxtAlternativesCount \"2 alternative(s) by Warfarin tablets\"", screen);
            Assert.Contains("TextView ListItem \"\"", screen);
            Assert.Contains("TextView ListItem \"Thrombelle Norvale Pharma\"", screen);
            Assert.Empty(Device.Crashes);
        }

        /// <summary>
        /// Each list page shows a count line, and typing in its search turns that line into
        /// matched/total.
        /// </summary>
        [Fact]
        public async Task CompaniesCategoriesAndBrandwiseContentListTheirBrandsOtherContentAndSynonymsShowPrescribingInfo()
        {
            using var app = await MainScreen.StartAsync();

            var screen = Open(app, "Kes");
            Assert.Contains("TextView countTxt \"2 brands of Kestrin Labs\"", screen);
            Assert.Contains("TextView ListItem \"Clotrava\"", screen);
            // "Tem" keeps only Temprix of the two Kestrin Labs brands, so the count is 1/2 and row
            // 0 opens Temprix.
            screen = app.Do("type txtSearchBrandOfCompany Tem");
            Assert.Contains("TextView countTxt \"1/2 matched\"", screen);
            Assert.DoesNotContain("ListItem \"Clotrava\"", screen);
            Assert.Contains("TextView txtBrandName \"Temprix Kestrin Labs\"", app.Do("pick listBrandsOfCompany 0"));

            Assert.Contains("TextView countTxt \"3 brands of Analgesics and antipyretics\"", Open(app, "Anal"));
            // A content page lists its brands, Thrombelle among the 2 made of Warfarin tablets.
            screen = Open(app, "Warfarin t");
            Assert.Contains("TextView countTxt \"2 brands of Warfarin tablets\"", screen);
            Assert.Contains("TextView ListItem \"Thrombelle Norvale Pharma\"", screen);

            // Both typed texts must reach the same prescribing page, with its indication text and
            // a count of 2 brands.
            foreach (var typed in new[] { "Paracetamol t", "Acet" })
            {
                screen = Open(app, typed);
                Assert.Contains("TextView txtBrandName \"Paracetamol tablets and syrup\"", screen);
                Assert.Contains("TextView \"Mild to moderate pain; fever.\"", screen);
                Assert.Contains("TextView TxtAlternativesCount \"2 brands found.\"", screen);
            }
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task HistoryGoesBackAndForwardAndBackAtTheStartAsksToExit()
        {
            using var app = await MainScreen.StartAsync();
            // Kes and then Anal are opened, so the first back leads to the company page.
            Open(app, "Kes");
            Open(app, "Anal");

            Assert.Contains("txtCompanyNameForBrand \"Kestrin Labs\"", app.Do("click btnBack"));
            // Picking a brand from the company page while back in history adds a new page at that
            // point.
            Assert.Contains("txtBrandName \"Clotrava Kestrin Labs\"", app.Do("pick listBrandsOfCompany 0"));
            Assert.Contains("txtCompanyNameForBrand \"Kestrin Labs\"", app.Do("click btnBack"));
            // Going back from the first page lands on the start layout.
            Assert.Contains("LinearLayout startLayout", app.Do("click btnBack"));
            Assert.Contains("txtCompanyNameForBrand \"Kestrin Labs\"", app.Do("click btnForward"));
            Assert.Contains("txtBrandName \"Clotrava Kestrin Labs\"", app.Do("click btnForward"));
            // A third forward stays on Clotrava, because opening Clotrava from the middle of the
            // history dropped the Analgesics page that was ahead of it.
            Assert.Contains("txtBrandName \"Clotrava Kestrin Labs\"", app.Do("click btnForward"));
            // The device back key walks the same history as btnBack.
            Assert.Contains("txtCompanyNameForBrand \"Kestrin Labs\"", app.Do("back"));
            Assert.Contains("LinearLayout startLayout", app.Do("back"));

            // Back at the start asks whether to exit. Cancel keeps the app, while btnBack there
            // followed by OK leaves to the home screen.
            Assert.Contains("-- AlertDialog \"Application Exit\"", app.Do("back"));
            Assert.DoesNotContain("-- AlertDialog", app.Do("click \"Cancel\""));
            app.Do("click btnBack");
            Assert.StartsWith("== (home screen)", app.Do("click \"OK\""));
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task ABookmarkIsAddedFromABrandListedOpenedAndRemoved()
        {
            using var app = await MainScreen.StartAsync();
            // The bookmark list starts with its own empty message.
            Assert.Contains("TextView txtNoBookmark \"No bookmarks yet.", app.Do("click bookmarkbuton"));
            app.Do("back");

            Open(app, "Clo");
            // The toast names the bookmark by brand and company joined with "||".
            Assert.Contains("toast: Clotrava||Kestrin Labs bookmarked", app.Do("click btnBookmark"));
            var screen = app.Do("click bookmarkbuton");
            // The bookmark list is page 0 of the pager; clicking a bookmark moves to page 1 with
            // the brand's details.
            Assert.Contains("ViewPager pager page=0", screen);
            Assert.Contains("TextView \"Clotrava Kestrin Labs\"", screen);
            Assert.DoesNotContain("txtNoBookmark", screen);

            Open(app, "Kes");
            app.Do("click bookmarkbuton");
            screen = app.Do("click \"Clotrava Kestrin Labs\"");
            Assert.Contains("ViewPager pager page=1", screen);
            Assert.Contains("txtBrandName \"Clotrava Kestrin Labs\"", screen);

            // "sorting" on the bookmark row removes it, and the list shows its empty message
            // again.
            app.Do("click bookmarkbuton");
            screen = app.Do("click \"sorting\"");
            Assert.Contains("toast: Clotrava||Kestrin Labsremoved from bookmarks", screen);
            Assert.Contains("TextView txtNoBookmark", screen);
            Assert.Empty(Device.Crashes);
        }

        /// <summary>The server's sample data with Clotrava also sold by Norvale Pharma: one brand id, two companies.</summary>
        static string ClotravaOfTwoCompanies() => TestServer.CopyOfSampleData(data =>
        {
            ((JArray)data["Items"]).Add(JObject.FromObject(new { a = 8, b = 6000001, c = 103, d = "", e = "", f = "Tablet", g = "", h = "5 mg", i = "28 tablets", j = 2 }));
            ((JArray)data["ItemPrices"]).Add(JObject.FromObject(new { a = 14, b = 8, c = 1.0, d = 1.0, e = 1.0, f = false, g = 1 }));
        });

        /// <summary>
        /// ClotravaOfTwoCompanies gives Clotrava a second maker, so the two picks become separate
        /// bookmarks. After one is removed, the other must still be listed after a restart.
        /// </summary>
        [Fact]
        public async Task TheBrandsOfTwoCompaniesWithOneBrandIdAreBookmarkedEachAndRemovingOneKeepsTheOtherAfterARestart()
        {
            // No using here, since Restart disposes this driver.
            var app = await MainScreen.StartAsync(ClotravaOfTwoCompanies());
            app.Do("type actvSearchBar Clo");
            // Picking by the suggestion's text rather than its index chooses the maker.
            app.Do("pick actvSearchBar \"Clotrava Kestrin Labs\"");
            app.Do("click btnBookmark");
            app.Do("type actvSearchBar Clo");
            app.Do("pick actvSearchBar \"Clotrava Norvale Pharma\"");
            Assert.Contains("toast: Clotrava||Norvale Pharma bookmarked", app.Do("click btnBookmark"));
            Assert.Contains("TextView \"Clotrava Norvale Pharma\"", app.Do("click bookmarkbuton"));
            Assert.Contains("removed from bookmarks", app.Do("click \"sorting\""));

            // The second start reads the same data folder, so the bookmark that was kept must
            // still be there.
            using var second = OnMainScreen(Restart(app));
            Assert.DoesNotContain("txtNoBookmark", second.Do("click bookmarkbuton"));
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task TheCheckerShowsTheInteractionOfTwoDrugsAndTakesRepeatsRemovalsAndDrugsFromABrandsDetails()
        {
            using var app = await MainScreen.StartAsync();
            app.Do("click btninteractiononstartlayout");
            app.Do("type atSearchBar Clo");
            // With one drug, the checker prompts for another.
            Assert.Contains("\"Add one more drug to check interactions.\"", app.Do("pick atSearchBar 0"));
            app.Do("type atSearchBar Salv");
            var screen = app.Do("pick atSearchBar 0");
            // Each picked drug shows as its brand, a line break and its generic with a trailing
            // space.
            Assert.Contains("TextView \"Clotrava\\nWarfarin \"", screen);
            Assert.Contains("TextView \"Salvexa\\nAspirin \"", screen);
            Assert.Contains("TextView \"Severity: Major\"", screen);
            Assert.Contains("TextView \"Effect: The risk of bleeding is increased.\"", screen);
            Assert.Contains("TextView \"Mechanism: Aspirin slows platelet clotting", screen);
            Assert.Contains("TextView \"Management: Avoid the combination", screen);
            // The reference text stays hidden until "Reference " is clicked.
            Assert.DoesNotContain("Sample interaction notes", screen);
            Assert.Contains("\"Sample interaction notes, written for this made-up dataset.\"", app.Do("click \"Reference \""));
            // Clicking the pair hides its interaction, and a second click shows it again.
            Assert.DoesNotContain("Severity: Major", app.Do("click \"Clotrava\\nWarfarin\""));
            Assert.Contains("Severity: Major", app.Do("click \"Clotrava\\nWarfarin\""));

            app.Do("type atSearchBar Clo");
            // Picking a drug that is already chosen is refused with a toast.
            Assert.Contains("toast: Already Selected", app.Do("pick atSearchBar 0"));
            // "sorting" here removes Clotrava and leaves Salvexa alone, so the prompt asks for one
            // more drug and no severity shows.
            screen = app.Do("click \"sorting\"");
            Assert.DoesNotContain("Clotrava", screen);
            Assert.DoesNotContain("Severity", screen);
            Assert.Contains("\"Add one more drug to check interactions.\"", screen);
            app.Do("type atSearchBar Clo");
            app.Do("pick atSearchBar 0");
            // A long click offers Remove. Removing Salvexa leaves Clotrava listed by brand and
            // maker, and removing it through its generic text, Warfarin, empties the list.
            app.Do("longclick \"Salvexa Norvale Pharma\"");
            screen = app.Do("click \"Remove\"");
            Assert.DoesNotContain("Salvexa", screen);
            Assert.Contains("TextView \"Clotrava Kestrin Labs\"", screen);
            app.Do("longclick \"Warfarin\"");
            screen = app.Do("click \"Remove\"");
            Assert.DoesNotContain("Clotrava", screen);
            Assert.Contains("\"Add drugs to check their interactions.\"", screen);

            // From a brand's details, btnDrugInteraction switches to pager page 2, the checker,
            // with that brand added.
            app.Do("click btnDrawerFInInteractionTab");
            Open(app, "Clo");
            screen = app.Do("click btnDrugInteraction");
            Assert.Contains("ViewPager pager page=2", screen);
            Assert.Contains("TextView \"Clotrava Kestrin Labs\"", screen);
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task TheCheckersSelectionComesBackWithItsInteractionOnTheNextStart()
        {
            // No using on the first driver, since Restart disposes it. The checker's two picks
            // must come back with their interaction on the next start.
            var app = await MainScreen.StartAsync();
            app.Do("click btninteractiononstartlayout");
            app.Do("type atSearchBar Clo");
            app.Do("pick atSearchBar 0");
            app.Do("type atSearchBar Salv");
            app.Do("pick atSearchBar 0");

            using var second = OnMainScreen(Restart(app));
            var screen = second.Do("click btninteractiononstartlayout");
            Assert.Contains("TextView \"Salvexa Norvale Pharma\"", screen);
            Assert.Contains("TextView \"Severity: Major\"", screen);
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task TheTopAdOfAnAdvertisedContentOpensItsBrandAndTheBottomAdsShow()
        {
            using var app = await MainScreen.StartAsync();
            // The bottom ad shows on the main screen right after start.
            Assert.Contains("ImageView bottomAd image=bottom_clotrava.png", app.Screen);

            // Dolv opens a brand without a top ad. Thrombelle shares Warfarin tablets with
            // Clotrava and shows Clotrava's top ad.
            Assert.DoesNotContain("topAdInBrandDetail", Open(app, "Dolv"));
            var screen = Open(app, "Throm");
            Assert.Contains("ImageView topAdInBrandDetail image=clotrava_top.png", screen);
            Assert.Contains("ImageView bottomAd image=bottom_clotrava.png", screen);
            // Clicking the top ad opens the advertised brand and logs an ad_clicked analytics
            // event.
            screen = app.Do("click topAdInBrandDetail");
            Assert.Contains("txtBrandName \"Clotrava Kestrin Labs\"", screen);
            Assert.Contains("analytics: ad_clicked", screen);

            // The company page and the checker show the bottom ad image in imgBtnVideoStart.
            Assert.Contains("ImageView imgBtnVideoStart image=bottom_clotrava.png", Open(app, "Kes"));
            Assert.Contains("ImageView imgBtnVideoStart image=bottom_clotrava.png", app.Do("click btninteractiononstartlayout"));
            Assert.Empty(Device.Crashes);
        }

        [Fact]
        public async Task ARecentPickTheSelectedCountryLacksLeavesTheScreenAsItWas()
        {
            using var app = await MainScreen.StartAsync();
            // After Thrombelle is opened, the country is switched through the drawer to list row
            // 1. Two OK clicks close the dialogs, and the last one shows the Ghana heading.
            Open(app, "Throm");
            app.Do("click btnDrawer");
            app.Do("click \"Select Country\"");
            app.Do("pick lvCountries 1");
            app.Do("click \"OK\"");
            Assert.Contains("\"CynoTo Prescribing Info - Ghana\"", app.Do("click \"OK\""));

            // Thrombelle stays among the recent picks, but the selected country lacks it, so
            // picking it leaves the start layout in place instead of opening a page.
            Assert.Contains(Suggestion("Thrombelle Norvale Pharma"), app.Do("click actvSearchBar"));
            Assert.Contains("LinearLayout startLayout", app.Do("pick actvSearchBar 0"));
            Assert.Empty(Device.Crashes);
        }
    }
}

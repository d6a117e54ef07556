/*
 * Tests of the core's data reads and writes, each on a database of its own. ImportSample makes a
 * new SQLite file, imports the sample dataset through DataUpdateManager, selects a data subset and
 * clears DrugViewModel's cache. The tests then read through the model and view-model classes.
 * Database.DataSubsetId and the profile are static, so a test that switches the subset changes
 * what later reads return. The assembly turns off test parallelization so tests never share them
 * at the same time.
 */
using DrugInteractionApp.DAL;
using DrugInteractionApp.Droid.ViewModel;
using DrugInteractionApp.ViewModel;
using DrugInteractionApp.WebAPIManager;

namespace DrugInteractionApp.Tests
{
    /// <summary>
    /// The core's data jobs on a SQLite file filled from the server's sample dataset: Kenya is data subset 1,
    /// Ghana is 2; Thrombelle (104) is sold in Kenya only; Warfarin (3000001) and Aspirin (3000002) interact.
    /// </summary>
    public class CoreDataTests
    {
        /// <summary>A fresh database holding the sample dataset, with the given country (data subset) selected.</summary>
        static async Task ImportSample(int dataSubsetId)
        {
            // Each call makes a new temporary file, so no rows from an earlier test are left over.
            CoreFixture.NewDatabase();
            var result = await DataUpdateManager.UpdateDataAsync(CoreFixture.SampleDataset());
            // The import's Reason becomes the failure message, so a broken sample shows why it
            // failed.
            Assert.True(result.IsSuccessful, result.Reason);
            // The subset is chosen after the import, so the import itself runs with whatever
            // subset was set before.
            Database.DataSubsetId = dataSubsetId;
            // Clears the core's cached drug data so that later reads come from this database and
            // subset.
            DrugViewModel.Reset();
        }

        [Fact]
        public async Task ImportTheSampleAndReadTheSearchableNamesOfOneSubset()
        {
            // Ghana is chosen so that the Kenya-only Thrombelle must be left out of the names.
            await ImportSample(2);

            // The searchable names mix brands, companies, categories, contents and generics, as
            // the assertions below show.
            var names = Category.GetAllNames().Select(x => x.CategoryName).ToList();
            Assert.Contains("Clotrava", names);
            Assert.DoesNotContain("Thrombelle", names);
            Assert.Contains("Kestrin Labs", names);
            Assert.Contains("Anticoagulants", names);
            Assert.Contains("Warfarin tablets", names);
            Assert.Contains("Acetaminophen tablets and syrup", names);
            // Exactly one entry equal to "Warfarin": a generic name that also appears under
            // another kind must not be listed twice.
            Assert.Single(names, "Warfarin");
            Assert.Single(names, "Alcohol");

            var clotrava = (await Category.LoadDataAsync()).Single(x => x.CategoryId == 103);
            // A tuple compares all six ids of brand 103 in one assertion, with GenericCount 1 for
            // its single generic.
            Assert.Equal((6000002, 2, 5000002, 1000002, 2000002, 1),
                (clotrava.CompanyId, clotrava.ItemCategoryId, clotrava.ContentId, clotrava.TherapeuticId, clotrava.DrugCategoryId, clotrava.GenericCount));
        }

        [Fact]
        public async Task ABrandsDosageAndItsPricesInTheSelectedSubset()
        {
            await ImportSample(2);
            var brand = new BrandInfoViewModel { BrandId = 103, CompanyId = 6000002 };
            // The dosage detail is set from the strengths of this brand and company, with the form
            // in bold before the strengths.
            brand.SetDosageDetail(Item.GetDosageStrength(brand.BrandId, brand.CompanyId));
            Assert.Equal("<b>Tablet</b> 1 mg; 5 mg.", brand.DosageDetail);

            var prices = brand.Prices.Select(x => x.ToString()).ToList();
            Assert.Equal(2, prices.Count);
            // The 1 mg pack has no Ghana price, so its price text shows a dash where the currency
            // and amount would be.
            Assert.Contains("1 mg: 28 tablets:    -  ", prices[0]);
            Assert.EndsWith("5 mg: 28 tablets: GHS 53", prices[1]);

            Database.DataSubsetId = 1;
            // A new view model is built after the switch, and its prices come in Kenya's currency.
            Assert.All(new BrandInfoViewModel { BrandId = 103, CompanyId = 6000002 }.Prices, x => Assert.Equal("KES", x.Currency));

            // Thrombelle is not sold in Ghana.
            Database.DataSubsetId = 2;
            // The drug names for Ghana are loaded before the lookup, and that load must succeed.
            Assert.True((await DrugViewModel_Droid.GetDrugNamesAsync()).IsSuccessful);
            // The lookup takes the brand id, the company id and the "name||company" key, and gives
            // null for a brand that is not sold in the selected subset.
            Assert.Null(BrandInfoViewModel_Droid.GetBrandInfo(104, 6000001, "Thrombelle||Norvale Pharma"));
        }

        [Fact]
        public async Task TheInteractionBetweenTheTwoGenerics()
        {
            await ImportSample(1);

            // Three generics go in, but only Warfarin and Aspirin form a pair with an interaction,
            // so 3000003 adds nothing.
            var found = InteractionMaster.GetInteractionsByGenericsSync(new List<int> { 3000003, 3000002, 3000001 });

            var interaction = Assert.Single(found);
            // The pair comes back as (3000001, 3000002) even though the input order was 3000002
            // then 3000001.
            Assert.Equal((3000001, 3000002, "Major"), (interaction.FirstGeneric, interaction.SecondGeneric, interaction.Severity));
            Assert.Equal("The risk of bleeding is increased.", interaction.Effect);
            Assert.StartsWith("Aspirin slows platelet clotting", interaction.Mechanism);
            Assert.StartsWith("Avoid the combination", interaction.Management);
            Assert.StartsWith("Sample interaction notes", interaction.BookReference);
        }

        [Fact]
        public async Task AnInteractionTextHoldingAnotherRowsIdShowsThatRowsText()
        {
            await ImportSample(1);

            // The book reference is expected to be the text of the row whose id the stored text
            // holds, not that id.
            var interaction = Assert.Single(InteractionMaster.GetInteractionsByGenericsSync(new List<int> { 3000003, 4000001 }));

            Assert.Equal("Moderate", interaction.Severity);
            Assert.StartsWith("Sample interaction notes", interaction.BookReference);
            // A single generic has nothing to pair with, so the result is empty and not an error.
            Assert.Empty(InteractionMaster.GetInteractionsByGenericsSync(new List<int> { 3000001 }));
        }

        [Fact]
        public async Task BookmarksAreAddedListedAndRemoved()
        {
            await ImportSample(1);

            // Insert returns the number of rows written, which is 1.
            Assert.Equal(1, new Bookmark { BrandId = 103 }.Insert());
            new Bookmark { BrandId = 101 }.Insert();
            // The stored brand ids are sorted before comparing, because their order is not
            // asserted.
            Assert.Equal(new[] { 101, 103 }, new Bookmark().GetAll().OrderBy(x => x));

            // Removal is by brand id, so a new Bookmark carrying only the id removes the stored
            // one.
            new Bookmark { BrandId = 103 }.RemoveBookmark();
            Assert.Equal(new[] { 101 }, new Bookmark().GetAll());
        }

        [Fact]
        public async Task TheProfileIsSetReadAndReset()
        {
            // Subset 0 means none is selected, so the subset named in the profile must be the one
            // used.
            await ImportSample(0);
            // What the app's loaders set once the names and data are loaded; profile writes wait for it.
            Category.isNamesLoaded = Category.isDataLoaded = DrugViewModel.IsDataLoaded = true;
            // A Local kind is given so that the dates compare equal after they are written and
            // read back.
            var downloaded = new DateTime(2024, 6, 1, 10, 30, 0, DateTimeKind.Local);

            AppProfileViewModel.PhoneNumber = "+254712345678";
            AppProfileViewModel.SetProfile(new AppProfileViewModel
            {
                Email = "user@example.org", GUID = Guid.Empty.ToString(), IsDataExist = true,
                SelectedDatasetId = 1, SelectedDataSubsetId = 2, DataDownloadDate = downloaded, DataUpdateCheck = downloaded
            });
            // Clearing the cached profile and the subset makes GetProfile read back what
            // SetProfile stored.
            AppProfile.ResetProfile();
            Database.DataSubsetId = 0;

            var profile = AppProfileViewModel.GetProfile();
            Assert.Equal(("user@example.org", true, 1, 2), (profile.Email, profile.IsDataExist, profile.SelectedDatasetId, profile.SelectedDataSubsetId));
            Assert.Equal((downloaded, downloaded), (profile.DataDownloadDate, profile.DataUpdateCheck));
            Assert.False(AppProfileViewModel.IsLoginRequired);
            // SelectedDataSubsetId 2 gives the Ghana subset.
            Assert.Equal("Ghana", AppProfileViewModel.SelectedDataSubset.DatasetName);
            Assert.StartsWith("This is made-up sample data", AppProfileViewModel.GetOnStartMessage());
            Assert.Equal(7, AppProfileViewModel.GetUpdateCheckInterval());

            // After the reset a login is required again, no data is marked as present and no
            // subsets remain.
            AppProfileViewModel.ResetApplication();

            Assert.True(AppProfileViewModel.IsLoginRequired);
            Assert.False(AppProfileViewModel.GetProfile().IsDataExist);
            Assert.Empty(DataSubset.GetAll());
        }

        [Fact]
        public async Task AnUpdateReplacesTheDataAndKeepsTheSelectedCountry()
        {
            await ImportSample(0);
            AppProfileViewModel.SetProfile(new AppProfileViewModel { IsDataExist = true, SelectedDatasetId = 1, SelectedDataSubsetId = 1 }, false);

            // A second import runs over the existing data.
            var result = await DataUpdateManager.UpdateDataAsync(CoreFixture.SampleDataset());

            Assert.True(result.IsSuccessful, result.Reason);
            // The subset stored in the profile (1, Kenya) is selected again after the update.
            Assert.Equal(1, Database.DataSubsetId);
            // Exactly one Thrombelle, so the update replaced the rows and did not add a second
            // copy.
            Assert.Single(Category.GetAllNames(), x => x.CategoryName == "Thrombelle");
        }

        [Fact]
        public async Task PrescribingSectionsFollowTheirTypesOrderAndColours()
        {
            await ImportSample(1);

            Assert.StartsWith("Adults: 300 to 600 mg", Prescription.GetPrescriptionContent(3));
            var content = new PrescribedInfoViewModel { ItemCategoryId = 1 };
            content.SetPrescription();
            // Headers, colours and details share one index, set in the order of the prescription
            // types.
            Assert.Equal(new[] { "Indications", "Contraindications", "Side effects" }, content.PrescribedInfoHeaders);
            Assert.Equal(new[] { "#1565C0", "#C62828", "#6A1B9A" }, content.HeaderColours);
            Assert.Equal("Severe liver disease.", content.PrescribedInfoDetail[1]);
        }

        [Fact]
        public async Task AContentTitleIsBrandwiseOrOpensItsPrescribingInfo()
        {
            await ImportSample(1);

            // Content 5000001 has prescribing info, so it is not brandwise and carries its item
            // category and content id.
            var prescribed = new CategoryViewModel { Id = 5000001 }.IsBrandwise();
            Assert.False(prescribed.IsBrandwise);
            Assert.Equal((1, 5000001), (prescribed.ItemCategoryId, prescribed.ContentId.Value));
            Assert.True(new CategoryViewModel { Id = 5000002 }.IsBrandwise().IsBrandwise);
            Assert.Equal(CategoryType.ContentTitleSynonym, new CategoryViewModel { Id = 5500001 }.Type);
            // The synonym 5500001 resolves to its content title 5000001.
            Assert.Equal(5000001, BrandGeneric.GetSynonymCategory(5500001));
        }

        [Fact]
        public async Task TheTopAdOfABrandAndTheBottomAd()
        {
            await ImportSample(1);

            // Brand 104 gets Clotrava's top ad, which names brand 103 and company 6000002.
            var top = AdViewModel.GetAd(new CategoryViewModel { Id = 104 });
            Assert.Equal(("clotrava_top.png", 103, 6000002), (top.FileName, top.BrandId, top.CompanyId));
            Assert.Equal("clotrava_top.png", AdViewModel.GetAd(new CategoryViewModel { Id = 5000002 }).FileName);
            // A brand with no ad gives null.
            Assert.Null(AdViewModel.GetAd(new CategoryViewModel { Id = 101 }));
            Assert.Equal("bottom_clotrava.png", AdViewModel.GetBottomAd().FileName);
        }
    }
}

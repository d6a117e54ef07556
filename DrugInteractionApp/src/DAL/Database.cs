/*
 * Manages a local SQLite file for the app: callers set DBPlatform and FilePath first, and each
 * DBConnection get then opens a fresh connection that the caller owns. CreateDatabaseSync and
 * ResetDatabaseSync put a connection into the shared static field, which CreateTables and
 * ResetTables use inside one transaction and then close. The Task-returning wrappers run those
 * same synchronous methods on a started task. UpdateDatabase replaces the downloaded tables from a
 * response model in one transaction, rebuilds CategoryInfo and rewrites the AppProfile row,
 * reporting the outcome through FuncResult instead of throwing. DataSubsetId caches the selected
 * subset from AppProfile, and GetSeed reads text out of the newest InteractionMaster row.
 */
using System;
using SQLite.Net;
using System.ComponentModel;
using DrugInteractionApp.Models;
using System.Threading.Tasks;
using System.Collections.Generic;
using SQLite.Net.Attributes;
using System.Linq;
using System.Text;

namespace DrugInteractionApp.DAL
{
    public class Database
    {
        /// <summary>
        /// Database file path given to every new connection; it stays null until a caller assigns
        /// FilePath.
        /// </summary>
        static String _filePath = null;
        /// <summary>
        /// Platform given to every new connection; it is set through DBPlatform so that the
        /// threading configuration is applied with it.
        /// </summary>
        static SQLite.Net.Interop.ISQLitePlatform _platform;
        /// <summary>
        /// Shared connection used by CreateTables, ResetTables and the private reset and create
        /// helpers; whoever calls them must assign it first, and CreateTables and ResetTables close
        /// it when they finish.
        /// </summary>
        static SQLite.Net.SQLiteConnection dbConnection;
        /// <summary>
        /// Cached selected data subset; 0 means it has not been read yet, so the getter looks it up
        /// from AppProfile.
        /// </summary>
        static Int32 _dataSubsetId = 0;
        #region Properties
        public static SQLite.Net.Interop.ISQLitePlatform DBPlatform
        {
            get
            {
                return _platform;
            }
            set
            {
                // The platform is stored first, because its SQLiteApi is then used to switch
                // SQLite into serialized threading mode.
                _platform = value;
                // Serialized mode lets one connection be used from several threads. SQLite accepts
                // configuration only before it is initialized, so this setter should run before
                // the first DBConnection is requested.
                _platform.SQLiteApi.Config(SQLite.Net.Interop.ConfigOption.Serialized);
            }
        }
        public static Int32 DataSubsetId
        {
            get
            {
                // Lazy load: while the cache holds 0, every read asks AppProfile again. If there
                // is no profile, or the profile also holds 0, the getter returns 0 and tries again
                // on the next read.
                if (_dataSubsetId == 0)
                {
                    AppProfile profile = AppProfile.GetProfile();
                    if (profile != null)
                    {
                        // Once a nonzero id is cached, later reads skip AppProfile until someone
                        // assigns 0, as UpdateDatabase does after a successful commit.
                        _dataSubsetId = profile.SelectedDataSubset;
                    }
                }
                return _dataSubsetId;
            }
            set
            {
                // Assigning 0 clears the cache, so the next read reloads the value from
                // AppProfile.
                _dataSubsetId = value;
            }
        }

        /// <summary>
        /// Path of the Sqlite database file
        /// </summary>
        public static String FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                _filePath = value;
            }
        }

        /// <summary>
        /// Sqlite Database connection for Datasource.sqlite
        /// </summary>
        public static SQLite.Net.SQLiteConnection DBConnection
        {
            get
            {
                try
                {
                    // Each get builds a new connection, so two reads give two separate
                    // connections; callers wrap it in using or close it themselves. Exceptions
                    // from the constructor are rethrown unchanged.
                    return new SQLite.Net.SQLiteConnection(DBPlatform, FilePath);
                }
                catch (SQLiteException)
                {
                    throw;
                }
                catch(Exception)
                {
                    throw;
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Creates the sqlite database along with tables if doesn't not exist.
        /// </summary>
        public static Task CreateDatabase()
        {
            // Wraps CreateDatabaseSync in a task started on the current scheduler; the returned
            // task finishes when the tables and views exist, and any exception is carried by the
            // task.
            Task task = new Task(() => CreateDatabaseSync());
            task.Start();
            return task;
        }

        /// <summary>
        /// Clears the records of the data tables in database.
        /// </summary>
        public static Task ResetDatabase()
        {
            // Passes true, so the background reset first waits for the Category and DrugViewModel
            // load flags before it deletes anything.
            Task task = new Task(() => ResetDatabaseSync(true));
            task.Start();
            return task;
        }

        /// <summary>
        /// Replaces the records of all the tables in database with those of the response model.
        /// </summary>
        public static Task<FuncResult> UpdateDatabaseAsync(InteractsResponseModel responseModel)
        {
            // Runs UpdateDatabase on a started task; the task's result is the same FuncResult, so
            // a failure appears as a failed result rather than as a faulted task, unless an
            // exception escapes before the try block.
            Task<FuncResult> task = new Task<FuncResult>(() => UpdateDatabase(responseModel));
            task.Start();
            return task;
        }

        /// <summary>
        /// Creates a new database
        /// </summary>
        public static void CreateDatabaseSync()
        {
            //Create Database connection
            dbConnection = DBConnection;
            //Create Tables in database
            CreateTables();
        }

        /// <summary>
        /// Clears the data tables through ResetTables. The flag decides whether to wait first for
        /// the in-memory loads to finish.
        /// </summary>
        public static void ResetDatabaseSync(Boolean isMultiThreadedPossible = true)
        {
            // With the flag true, the loop spins until all three loaded flags are true, so rows
            // are not deleted while those loads still read them; with false, the reset starts at
            // once.
            if(isMultiThreadedPossible)
            {
               //Wait until Drugs, Categories are loaded completely from Db
                while (!Category.isNamesLoaded || !Category.isDataLoaded || !DrugViewModel.IsDataLoaded)
                {
                    //Waiting
                }
            }            
            // ResetTables works on the static field, so it must be filled with a fresh connection
            // before the call; ResetTables closes it at the end.
            dbConnection = DBConnection;
            ResetTables();
        }

        /// <summary>
        /// Replaces the records of all the tables in database with those of the response model.
        /// </summary>
        public static FuncResult UpdateDatabase(InteractsResponseModel responseModel)
        {
            // Every table filled from the model is emptied and refilled inside one transaction, so
            // on any exception the rollback leaves the old contents in place and the result
            // reports failure instead of throwing.
            ConsoleLogger.Output.Info("Updating database from InteractResponseModel", SubsystemEnum.CynoTo);
            using (SQLiteConnection db = DBConnection)
            {
                //GetInfo from ResponseModel
                List<Item> items = responseModel.Items;
                // The lists are taken out of the model before the transaction begins; each one is
                // inserted, then cleared and set to null, so that memory can be reclaimed during
                // the import.
                List<Category> categories = responseModel.Categories;
                List<ItemPrice> itemPrices = responseModel.ItemPrices;
                List<BrandGeneric> brandGenerics = responseModel.BrandGenerics;
                List<ItemCategory> itemCategories = responseModel.ItemCategories;
                List<Prescription> prescriptions = responseModel.Prescriptions;
                List<InteractionMaster> interactMasters = responseModel.InteractionMasters;
                List<InteractionDetail> interactDetails = responseModel.InteractionDetails;
                List<PrescriptionType> prescriptionTypes = responseModel.PrescriptionTypes;
                List<DataSubset> dataSubsets = responseModel.DataSubsets;
                List<AdBrand> adBrands = responseModel.AdBrands;

                // The result begins neither successful nor failed; exactly one of Success or
                // Failure is called below, depending on whether the commit is reached.
                FuncResult result = new FuncResult();
                //Alter Database
                db.BeginTransaction();
                try
                {
                    //Empty the tables
                    ConsoleLogger.Output.Info("Deleting All tables' records.", SubsystemEnum.CynoTo);
                    // Bookmark and CategoryInfo are emptied here but not filled from the model:
                    // bookmarks are dropped, and CategoryInfo is rebuilt after the inserts.
                    db.DeleteAll<Bookmark>();
                    db.DeleteAll<Category>();
                    db.DeleteAll<BrandGeneric>();
                    db.DeleteAll<InteractionMaster>();
                    db.DeleteAll<InteractionDetail>();
                    db.DeleteAll<Item>();
                    db.DeleteAll<ItemCategory>();
                    db.DeleteAll<ItemPrice>();
                    db.DeleteAll<Prescription>();
                    db.DeleteAll<PrescriptionType>();
                    db.DeleteAll<DataSubset>();
                    db.DeleteAll<CategoryInfo>();
                    db.DeleteAll<AdBrand>();
                    // A collection is requested after the deletes and again after the inserts, to
                    // free memory between the large steps of the import.
                    GC.Collect();
                    ConsoleLogger.Output.Info("GC Collection Request Made", SubsystemEnum.CynoTo);

                    //Insert records               
                    #region Inserting         
                    
                    //Insert all categories
                    ConsoleLogger.Output.Info("Inserting drug", SubsystemEnum.CynoTo);
                    // A null list from the model fails at the latest on the following Clear call
                    // with a NullReferenceException; the general catch turns that into a rollback
                    // and a failed result.
                    db.InsertAll(categories);
                    categories.Clear();
                    categories = null;
                    //Insert all interactMasters
                    ConsoleLogger.Output.Info("Inserting interactmaster", SubsystemEnum.CynoTo);
                    db.InsertAll(interactMasters);
                    interactMasters.Clear();
                    interactMasters = null;
                    //Insert all interactDetails
                    ConsoleLogger.Output.Info("Inserting interactDetail", SubsystemEnum.CynoTo);
                    db.InsertAll(interactDetails);
                    interactDetails.Clear();
                    interactDetails = null;
                    //Insert all items
                    ConsoleLogger.Output.Info("Inserting items", SubsystemEnum.CynoTo);
                    db.InsertAll(items);
                    items.Clear();
                    items = null;
                    //Insert all itemPrices
                    ConsoleLogger.Output.Info("Inserting itemPrices", SubsystemEnum.CynoTo);
                    db.InsertAll(itemPrices);
                    itemPrices.Clear();
                    itemPrices = null;
                    //Insert all itemCategories
                    ConsoleLogger.Output.Info("Inserting itemCategories", SubsystemEnum.CynoTo);
                    db.InsertAll(itemCategories);
                    itemCategories.Clear();
                    itemCategories = null;
                    //Insert all prescriptions
                    ConsoleLogger.Output.Info("Inserting prescriptions", SubsystemEnum.CynoTo);
                    db.InsertAll(prescriptions);
                    prescriptions.Clear();
                    prescriptions = null;
                    //Insert all prescriptionTypes
                    ConsoleLogger.Output.Info("Inserting prescription types", SubsystemEnum.CynoTo);
                    db.InsertAll(prescriptionTypes);
                    prescriptionTypes.Clear();
                    prescriptionTypes = null;
                    //Insert all dataSubsets
                    ConsoleLogger.Output.Info("Inserting dataSubsets", SubsystemEnum.CynoTo);
                    db.InsertAll(dataSubsets);
                    dataSubsets.Clear();
                    dataSubsets = null;
                    //Insert all brandGenerics
                    ConsoleLogger.Output.Info("Inserting drugGeneric", SubsystemEnum.CynoTo);
                    db.InsertAll(brandGenerics);
                    brandGenerics.Clear();
                    brandGenerics = null;
                    //Insert all adbrands
                    ConsoleLogger.Output.Info("Inserting AdBrands", SubsystemEnum.CynoTo);
                    db.InsertAll(adBrands);
                    adBrands.Clear();
                    adBrands = null;
                    // Every list has been cleared and set to null by this point, so this
                    // collection can reclaim what the model's lists held.
                    GC.Collect();
                    ConsoleLogger.Output.Info("Another GC Collection Request Made", SubsystemEnum.CynoTo);
                    //Insert CategoryInfo records for SearchableItems
                    ConsoleLogger.Output.Info("Updating CategoryInfo", SubsystemEnum.CynoTo);
                    // CategoryInfo is rebuilt only after all source tables are filled; it is given
                    // the open connection, so its work can run inside this transaction.
                    CategoryInfo.UpdateAllRecords(db);
                    ConsoleLogger.Output.Info("CategoryInfo updated Successfully.", SubsystemEnum.CynoTo);
                    #endregion Insert        
                    //Insert free data message
                    ConsoleLogger.Output.Info("Updating Free Data Message, Startup message & Update check interval", SubsystemEnum.CynoTo);                    
                    // The existing profile row is reused, so its other fields keep their values.
                    // Only the four message and interval fields are replaced from the response.
                    AppProfile profile = db.Table<AppProfile>().FirstOrDefault();
                    if(profile == null)
                    {
                        // On a fresh database with no profile row, a new profile is created so the
                        // messages from the response are still stored.
                        profile = new AppProfile();
                    }                    
                    profile.Message = responseModel.Message;
                    profile.FreeDataMessage = responseModel.FreeDataMessage;
                    profile.InteractionAdditionalInfo = responseModel.InteractionAdditionalInfo;
                    profile.UpdateCheckInterval = responseModel.UpdateCheckInterval;
                    AppProfile.ResetProfile();
                    // Deleting all profile rows and inserting one leaves exactly one AppProfile
                    // row after the commit, whatever was stored before.
                    db.DeleteAll<AppProfile>();
                    db.Insert(profile);
                    ConsoleLogger.Output.Info("Startup message, Free data mssage & Update check interval updated successfully", SubsystemEnum.CynoTo);

                    responseModel = null;

                    // Nothing is durable until this commit; any exception thrown before it goes to
                    // a catch that rolls everything back.
                    db.Commit();
                    result.Success();
                    // The id is cleared only after a successful commit, so the next DataSubsetId
                    // read loads the selected subset from the new profile.
                    DataSubsetId = 0;
                }
                catch (SQLiteException ex)
                {
                    // SQLite errors are logged with their stack trace, rolled back, and reported
                    // with a "Database error occured: " prefix on the message.
                    ConsoleLogger.Output.Info("Update Failed: " + ex.Message + "\n" + ex.StackTrace, SubsystemEnum.CynoTo);
                    db.Rollback();
                    result.Failure("Database error occured: "+ex.Message);
                }
                catch (Exception ex)
                {
                    // Any other exception, such as a null list in the model or an error from
                    // CategoryInfo, is also rolled back, but is reported with its bare message.
                    ConsoleLogger.Output.Info("Update Failed: " + ex.Message + "\n" + ex.StackTrace, SubsystemEnum.CynoTo);
                    db.Rollback();
                    result.Failure(ex.Message);
                }
                finally
                {
                    // The connection is closed whether the update succeeded or failed, before the
                    // result is returned.
                    db.Close();
                    db.Dispose();
                }

                return result;
            }            
        }

        #region Table Creation
        /// <summary>
        /// Creates all the required tables in sqlite database
        /// </summary>
        static Boolean CreateTables()
        {
            // Uses the static connection that CreateDatabaseSync sets. All 16 CreateTable calls
            // and the views are made in one transaction, so a failure rolls back the whole schema
            // step, closes the connection and rethrows.
            dbConnection.BeginTransaction();
            try
            {
                // CreateTable builds each table from its mapped class. The views below join these
                // tables, so the tables are created first.
                dbConnection.CreateTable<Category>();
                dbConnection.CreateTable<BrandGeneric>();
                dbConnection.CreateTable<InteractionMaster>();
                dbConnection.CreateTable<InteractionDetail>();
                dbConnection.CreateTable<Bookmark>();
                dbConnection.CreateTable<Recent>();
                dbConnection.CreateTable<State>();
                dbConnection.CreateTable<AppProfile>();
                dbConnection.CreateTable<Item>();
                dbConnection.CreateTable<ItemCategory>();
                dbConnection.CreateTable<ItemPrice>();
                dbConnection.CreateTable<Prescription>(); //Has to be done to create empty table and prevent x-refernce failure later
                dbConnection.CreateTable<PrescriptionType>();
                dbConnection.CreateTable<DataSubset>();
                dbConnection.CreateTable<CategoryInfo>();
                dbConnection.CreateTable<AdBrand>();

                //Create Interaction View
                string query = String.Format("CREATE VIEW IF NOT EXISTS 'Interaction' AS " +
                    "SELECT interact.FirstGeneric AS FirstGeneric, interact.SecondGeneric AS SecondGeneric, {0}.* FROM " +
                    "( " +
                    "SELECT det1.GenericID AS FirstGeneric, det2.GenericID AS SecondGeneric, det1.{0}Id FROM {1} det1, {1} det2 " +
                    "WHERE det1.GenericId <> det2.GenericId AND det1.InteractionGroup = 1 AND det1.{0}Id = det2.{0}Id " +
                    "AND det1.InteractionGroup <> det2.InteractionGroup " +
                    ") AS interact " +
                    "JOIN {0} ON {0}.{0}Id = interact.{0}Id;",
                    InteractionMaster.TableName, InteractionDetail.TableName);
                dbConnection.Execute(query);

                //Create Brand View
                query = String.Format("CREATE VIEW IF NOT EXISTS Brand AS " +
                    "SELECT B.*, COUNT(BrandGeneric.GenericId) AS GenericCount FROM " +
                        "(SELECT DISTINCT ItemPrice.DataSubsetId AS DataSubsetId , Category.CategoryId AS CategoryId, Category.CategoryName AS CategoryName " +
                        ", Item.CompanyId AS CompanyId , ItemCategory.ItemCategoryId, ItemCategory.ContentId, ItemCategory.TherapeuticId, ItemCategory.DrugCategoryId FROM " +
                        "ItemPrice JOIN Item ON ItemPrice.ItemId = Item.ItemId " +
                        "JOIN ItemCategory ON Item.ItemCategoryId = ItemCategory.ItemCategoryId " +
                        "JOIN Category ON Category.CategoryId = Item.BrandId " +
                        "group by Category.CategoryId, Item.CompanyId, DataSubsetId) AS B " +
                    "LEFT JOIN BrandGeneric ON BrandGeneric.BrandId = CategoryId AND BrandGeneric.DataSubsetId = B.DataSubsetId " +
                    "GROUP BY B.CategoryId, B.CompanyId, B.DataSubsetId");
                dbConnection.Execute(query);

                //Drop Searchables view
                query = String.Format("DROP VIEW IF EXISTS Searchables;");
                // Removes any view named Searchables before GetSearchables is created.
                dbConnection.Execute(query);

                //Create GetSearchables view
                query = String.Format("CREATE VIEW IF NOT EXISTS GetSearchables AS " +
                    "SELECT DISTINCT {0}.DataSubsetId, Cat.*, 0 AS CompanyId, 0 AS {2}Id, 0 AS ContentId, 0 AS TherapeuticId, 0 AS DrugCategoryId, 0 as GenericCount FROM " +
                    "{0} JOIN {1} ON {0}.{1}Id = {1}.{1}Id JOIN {2} ON {2}.{2}Id = {1}.{2}Id LEFT JOIN {4} " +
                    "ON {4}.BrandId = {2}.ContentId AND {4}.DataSubsetId = {0}.DataSubsetId " +
                    "JOIN {3} AS Cat ON Cat.{3}Id = {2}.ContentId OR Cat.{3}Id = {2}.TherapeuticId OR Cat.{3}Id = {1}.CompanyId OR Cat.{3}Id = {4}.GenericId;",
                    ItemPrice.TableName, Item.TableName, ItemCategory.TableName, Category.TableName, BrandGeneric.TableName);
                dbConnection.Execute(query);

                // create GenericMiscellaneous view
                query = String.Format("CREATE VIEW IF NOT EXISTS GenericMiscellaneous AS " +
                    "SELECT  -1 AS DataSubsetId, Category.*, -1 AS CompanyId, -1 AS ItemCategoryId, -1 AS ContentId, -1 AS TherapeuticId, -1 AS DrugCategoryId, -1 AS GenericCount " +
                    "FROM Category WHERE (Category.CategoryId BETWEEN 3000000 AND 3999999) OR (Category.CategoryId BETWEEN 4000000 AND 4999999)");
                dbConnection.Execute(query);

                //Combine all 3 queries
                query = String.Format("CREATE VIEW IF NOT EXISTS PrepareCategoryInfo AS " +
                    "SELECT DISTINCT * FROM (SELECT * FROM Brand UNION SELECT * FROM GetSearchables UNION SELECT * FROM GenericMiscellaneous);");
                dbConnection.Execute(query);

                //Create TheraBrands View
                query = String.Format("CREATE VIEW IF NOT EXISTS TheraBrands AS select distinct therapeutic.CategoryId AS 'TherapeuticId' ,brand.CategoryId AS 'BrandId', brand.CategoryName AS 'BrandName' " +
                    ",ItemPrice.DataSubsetId from Category AS therapeutic join ItemCategory on ItemCategory.TherapeuticId = therapeutic.CategoryId " +
                    "join Item on Item.ItemCategoryId = ItemCategory.ItemCategoryId join ItemPrice on ItemPrice.ItemId = Item.ItemId join Category as brand on brand.CategoryId = Item.BrandId;");
                dbConnection.Execute(query);

                //Create Price View
                query = String.Format("CREATE VIEW IF NOT EXISTS Price AS SELECT Item.BrandExtension, Item.DosageForm, Item.DosageFormExtension, Item.Strength, Item.PackSize, Item.ItemId, Item.BrandId, Item.CompanyId " +
                           ",ItemPrice.RetailPrice ,DataSubset.DataSubsetCurrency, DataSubset.DataSubsetId FROM Item JOIN ItemPrice ON Item.ItemId = ItemPrice.ItemId LEFT JOIN DataSubset ON DataSubset.DataSubsetId = ItemPrice.DataSubsetId;");
                dbConnection.Execute(query);                

                dbConnection.Commit();
                dbConnection.Close();
                return true;
            }
            catch (SQLiteException)
            {
                dbConnection.Rollback();
                dbConnection.Close();
                throw;
            }
            catch(Exception)
            {
                dbConnection.Rollback();
                dbConnection.Close();
                throw;
            }
        }

        #region Update Methods

        /// <summary>
        /// Resets the existing tables.
        /// </summary>
        static void ResetTables()
        {
            // Unlike UpdateDatabase, this leaves AppProfile, Recent and State untouched.
            dbConnection.BeginTransaction();
            // The same transaction pattern as CreateTables: the static connection must be set
            // beforehand, and on failure everything is rolled back, the connection is closed, and
            // the exception is rethrown.
            try
            {
                //Reset Each table 
                dbConnection.DeleteAll<Bookmark>();
                // Deleting the 13 tables inside one transaction makes the reset all or nothing.
                dbConnection.DeleteAll<Item>();
                dbConnection.DeleteAll<Category>();
                dbConnection.DeleteAll<ItemPrice>();
                dbConnection.DeleteAll<BrandGeneric>();
                dbConnection.DeleteAll<Prescription>();
                dbConnection.DeleteAll<ItemCategory>();
                dbConnection.DeleteAll<InteractionMaster>();
                dbConnection.DeleteAll<InteractionDetail>();
                dbConnection.DeleteAll<PrescriptionType>();
                dbConnection.DeleteAll<CategoryInfo>();
                dbConnection.DeleteAll<DataSubset>();
                dbConnection.DeleteAll<AdBrand>();

                dbConnection.Commit();
                dbConnection.Close();
            }
            catch (SQLiteException)
            {
                dbConnection.Rollback();
                dbConnection.Close();
                throw;
            }
            catch (Exception)
            {
                dbConnection.Rollback();
                dbConnection.Close();
                throw;
            }
        }
        #endregion Update Methods
        #endregion Table Creation

        #region Base Data Management
        public static string GetSeed()
        {
            String seed = "";
            // The local dbConnection hides the static field, so this method uses its own fresh
            // connection and leaves the shared one alone.
            using (SQLiteConnection dbConnection = Database.DBConnection)
            {
                try
                {                    
                    // Takes the InteractionMaster row with the highest id; an empty table returns
                    // an empty string.
                    InteractionMaster lastMaster = dbConnection.Table<InteractionMaster>().OrderByDescending(x => x.InteractionMasterId).FirstOrDefault();
                    if(lastMaster == null)
                    {
                        dbConnection.Close();
                        return seed;
                    }
                    // The Severity text of that row is the source; if it is null, or 24 characters
                    // or fewer, it is returned unchanged.
                    seed = lastMaster.Severity;
                    if(seed != null && seed.Length > 24)
                    {
                        // Only the first 24 characters are kept and Base64-decoded; 24 Base64
                        // characters give at most 18 bytes, which are then read as UTF-8 text.
                        // Input that is not valid Base64 throws a FormatException, which is
                        // rethrown after the connection closes.
                        seed = seed.Substring(0, 24);
                        byte[] data = Convert.FromBase64String(seed);
                        seed = Encoding.UTF8.GetString(data, 0, data.Length);
                    }
                    dbConnection.Close();
                }
                catch (SQLiteException)
                {
                    dbConnection.Close();
                    throw;
                }
                catch (Exception)
                {
                    dbConnection.Close();
                    throw;
                }
            }
            return seed;
            
        }        
        /// <summary>
        /// Deletes all InteractionDetail rows through the static connection without opening a
        /// transaction, so the caller controls the connection and any transaction.
        /// </summary>
        private void ResetDrugInteractDetail()
        {
            try
            {
                dbConnection.DeleteAll<InteractionDetail>();
            }
            catch (SQLiteException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same pattern as ResetDrugInteractDetail, for InteractionMaster rows.
        /// </summary>
        private void ResetInteractionMaster()
        {
            try
            {
                dbConnection.DeleteAll<InteractionMaster>();
            }
            catch (SQLiteException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Same pattern as ResetDrugInteractDetail, for Category rows.
        /// </summary>
        private void ResetCategory()
        {
            try
            {
                dbConnection.DeleteAll<Category>();
            }
            catch (SQLiteException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Creates the Category table from hand-written DDL instead of the mapped class; all column
        /// names come from Category.TableName, so for a table name T the key column is TID and the
        /// name column is TName.
        /// </summary>
        static void CreateCategory()
        {
            String tableName = Category.TableName;
            try
            {
                // Identifiers are quoted with backticks and separated from their types by tabs;
                // GenericId refers back to the key column of the same table.
                String query = String.Format("CREATE TABLE IF NOT EXISTS `{0}` (`{0}ID`\tINTEGER PRIMARY KEY AUTOINCREMENT,`{0}Name`\tTEXT,`{0}Type`\tTEXT,`GenericId`\tINTEGER," +
                    "FOREIGN KEY(`GenericId`) REFERENCES {0}({0}ID));", tableName);
                // Runs on the static connection, so that connection must be set before the call.
                SQLiteCommand cmd = dbConnection.CreateCommand(query);
                cmd.ExecuteNonQuery();
            }
            catch (SQLiteException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        static void CreateInteractionMaster()
        {
            String tableName = InteractionMaster.TableName;
            try
            {
                // The key column is the table name with ID appended, followed by four text
                // columns.
                String query = String.Format("CREATE TABLE IF NOT EXISTS `{0}` (`{0}ID`\tINTEGER PRIMARY KEY AUTOINCREMENT,`Severity`\tTEXT,`Effects`\tTEXT,`Mechanism`\tTEXT,`Management`\tTEXT);", tableName);
                SQLiteCommand cmd = dbConnection.CreateCommand(query);
                cmd.ExecuteNonQuery();
            }
            catch (SQLiteException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        static void CreateDrugInteractDetail()
        {
            String tableName = InteractionDetail.TableName;
            try
            {
                // Each detail row links a GenericId and a master id through foreign keys to the
                // Category table and the InteractionMaster key column. Like the other create
                // helpers, it uses the static connection.
                String query = String.Format("CREATE TABLE IF NOT EXISTS `{0}` (`GenericId`\tINTEGER,`{2}ID`\tINTEGER,`Type`\tINTEGER," +
                    "FOREIGN KEY(`GenericId`) REFERENCES {1}(GenericId),FOREIGN KEY(`{2}ID`) REFERENCES {2}({2}ID));", tableName, Category.TableName, InteractionMaster.TableName);
                SQLiteCommand cmd = dbConnection.CreateCommand(query);
                cmd.ExecuteNonQuery();
            }
            catch (SQLiteException)
            {
                throw;
            }
            catch (Exception)
            {
                throw;
            }
        }

        #endregion
        #endregion Methods
    }
}

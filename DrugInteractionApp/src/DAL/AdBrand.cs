/*
 * Reads the RecommendedBrands table to pick one advertisement for a drug content, a brand category
 * or a file name. Every lookup is limited to the current Database.DataSubsetId. Each lookup
 * returns null when nothing matches or when any exception is thrown, because the catch blocks
 * discard errors.
 */
using SQLite.Net.Attributes;
using System;
using System.Linq;

namespace DrugInteractionApp.DAL
{
    [Table("RecommendedBrands")]
    public class AdBrand
    {
         /// <summary>
         /// Table name placed into the raw SQL strings below, so it must match the Table attribute.
         /// </summary>
         private static string _tableName = "RecommendedBrands";

        [PrimaryKey, AutoIncrement]
        public int RecommendedBrandId { get; set; }
        public int ContentId { get; set; }
        public string FileName { get; set; }
        public int CompanyId { get; set; }
        public int BrandId { get; set; }
        public int DataSubsetId { get; set; }


        private static AdBrand GetAdForContent(int contentId)
        {
            AdBrand result = null;
            using (var conn = Database.DBConnection)
            {
                try
                {

                    // A direct match on the content id is tried first, and the join below runs
                    // only when it finds nothing.
                    result = conn.Table<AdBrand>()
                        .FirstOrDefault(x => x.ContentId == contentId && x.DataSubsetId == Database.DataSubsetId);
                    
                    if (result == null)
                    {
                        // Fallback that finds item categories whose ContentId is the requested one
                        // and returns an ad registered against their TherapeuticId. The
                        // placeholders are numbered out of order, so {2} is the data subset and
                        // {3} the content id.
                        var sqlQuery = string.Format("SELECT DISTINCT Ad.* FROM {0} I JOIN {1} Ad ON I.TherapeuticId = Ad.ContentId WHERE I.ContentId = {3} AND Ad.DatasubsetId = {2}",
                            ItemCategory.TableName, _tableName, Database.DataSubsetId, contentId);
                        result = conn.Query<AdBrand>(sqlQuery, new object[] { }).FirstOrDefault();
                    }
                }
                catch (Exception)
                {
                }
            }
            return result;
        }

        public static AdBrand GetAd(int brandOrContentId, bool isBrand)
        {
            AdBrand result = null;
            if (!isBrand)
            {
                result = GetAdForContent(brandOrContentId);
            }
            else
            {
                using (var conn = Database.DBConnection)
                {
                    try
                    {
                        // Here the id is a CategoryId in the CategoryInfo table. An ad qualifies
                        // when its ContentId equals that row's ContentId or TherapeuticId, and
                        // ORDER BY with LIMIT 1 keeps the one with the lowest ContentId.
                        var sqlQuery = string.Format("SELECT A.* FROM {0} AS A JOIN {1} AS B ON A.ContentId = B.ContentId "
                            + " OR A.ContentId = B.TherapeuticId WHERE B.CategoryId = {2} AND A.DatasubsetId = {3} ORDER BY A.ContentId LIMIT 1"
                            , _tableName, CategoryInfo.TableName, brandOrContentId, Database.DataSubsetId);
                        result = conn.Query<AdBrand>(sqlQuery, new object[] { }).FirstOrDefault();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
            return result;
        }

        public static AdBrand GetAdWithFileName(string bottomFileName)
        {
            AdBrand result = null;
            using (var conn = Database.DBConnection)
            {
                try
                {
                    // Every row is loaded and filtered in memory. The first ad in the current data
                    // subset whose FileName begins with the given text, ignoring case, wins, so
                    // "ad" matches "AD_top.png".
                    var allRcommendedBrands = conn.Table<AdBrand>().ToList();
                    result = allRcommendedBrands
                        .Where(x=>x.FileName.StartsWith(bottomFileName, StringComparison.OrdinalIgnoreCase)
                        && x.DataSubsetId == Database.DataSubsetId)
                        .FirstOrDefault();
                }
                catch (Exception)
                {
                }
            }
            return result;
        }
    }
}

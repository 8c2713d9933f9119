/*
 * Holds per-plant counts grouped by cable name, with a computed total and a failure test for each
 * cable.
 */
using System.Collections.Generic;

namespace ReportsLibrary {
    public class PlantCablesInfo {
        public PlantCablesInfo() {
            CablesInfo = new List<ByCableType>();
        }

        public string Name { get; set; }
        public bool IsSilo { get; set; }
        public List<ByCableType> CablesInfo { get; set; }
    }

    public class ByCableType {
        public ByCableType() {
            FailInfoRanges = new List<string>();
        }
        
        public string CableName { get; set; }
        public int TCCount { get; set; }
        public int Length { get; set; }
        public int Ok { get; set; }
        public int LessThanFirstLimit { get; set; }
        public int LessThanSecondLimit { get; set; }
        public int MoreThanSecondLimit { get; set; }
        public int Fail { get; set; }
        public int CommFail { get; set; }
        public int Stroked { get; set; }
        public List<string> FailInfoRanges { get; set; }
        
        /// <summary>
        /// Ok and Stroked do not count as failures.
        /// </summary>
        public bool HasFails => LessThanFirstLimit > 0 || LessThanSecondLimit > 0 || MoreThanSecondLimit > 0 || Fail > 0 || CommFail > 0;
        /// <summary>
        /// Sums all seven counters, Stroked included.
        /// </summary>
        public int Total => Ok + LessThanFirstLimit + LessThanSecondLimit + MoreThanSecondLimit + Fail + CommFail + Stroked;
        /// <summary>
        /// int.Parse throws on a null or non-numeric CableName; a zero-padded name such as "07"
        /// matches 7.
        /// </summary>
        public bool Exists(int cableName) => int.Parse(CableName) == cableName;
    }
}

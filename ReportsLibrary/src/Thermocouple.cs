/*
 * Holds the readings for one thermocouple: current values, a list of earlier readings, and values
 * taken at the last midnight, each with a detail object and a date.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReportsLibrary {
    [Serializable]
    public class Thermocouple {
        /// <summary>
        /// History and both detail objects start non-null, so callers can append and read without
        /// null checks. Both dates start at DateTime.MinValue.
        /// </summary>
        public Thermocouple() {
            History = new List<ThermocoupleHistory>();
            Details = new ThermocoupleDetail();
            LastMidnightDetail = new ThermocoupleDetail(); 
        }
        
        public int Value { get; set; }
        public short Resistance { get; set; }
        public int Difference { get; set; }
        public int Increase { get; set; }
        public bool IsEmpty { get; set; }
        public bool IsLast { get; set; }
        public List<ThermocoupleHistory> History { get; set; }
        public int LastMidnight { get; set; }
        public short LastMidnightResistance { get; set; }
        public int LastMidnightDifference { get; set; }
        public int LastMidnightIncrease { get; set; }
        public DateTime Date { get; set; }
        public DateTime LastMidnightDate { get; set; }
        public ThermocoupleDetail Details { get; set; }
        public ThermocoupleDetail LastMidnightDetail { get; set; }

        public override string ToString() => $"Temperature: {Value.ToString("D")} (Empty?: {IsEmpty}), Resistance: {Resistance.ToString("D")}, {History.Count().ToString("D")}, LastMidnight: {LastMidnight.ToString("D")}";
    }

    /// <summary>
    /// Unlike Thermocouple, this class creates no Details object, so Details stays null until set.
    /// </summary>
    [Serializable]
    public class ThermocoupleHistory {
        public int Value { get; set; }
        public short Resistance { get; set; }
        public int Increase { get; set; }
        public bool IsEmpty { get; set; }
        public ThermocoupleDetail Details { get; set; }
        public DateTime Date { get; set; }
        
        /// <summary>
        /// The date is shown as year-month-day only, dropping the time.
        /// </summary>
        public override string ToString() => $"{Value.ToString("D")} (Empty?: {IsEmpty}), {Resistance.ToString("D")}, {Date.ToString("yyyy-MM-dd")}";
    }
}

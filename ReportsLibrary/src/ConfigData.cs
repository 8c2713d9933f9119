/*
 * Serializable settings holders: ConfigData carries the current settings and embeds a
 * ConfigOldData, which repeats the plain settings fields but has no API credentials, e-mail list,
 * schedule, export directory or mode. Both constructors set the same defaults, and both classes
 * compute Length the same way from PathNameLength, HasScale and HasAeration.
 */
using System;
using System.Collections.Generic;

namespace ReportsLibrary {
    [Serializable]
    public class ConfigOldData {
        public ConfigOldData() {
            Limite1 = 20;
            Limite2 = 50;
            MaxCables = 25;
            PathNameLength = 45;
            HasScale = true;
        }

        public string Directory { get; set; }
        public string Empresa { get; set; }
        public string Planta { get; set; }
        public int Limite1 { get; set; }
        public int Limite2 { get; set; }
        public int MaxCables { get; set; }
        public int PathNameLength { get; set; }
        public bool HasScale { get; set; }
        public bool HasAeration { get; set; }
        /// <summary>
        /// Derived size: a base of 605 plus PathNameLength, plus 9 when HasScale is set and 36 when
        /// HasAeration is set. With the defaults (45, scale on, aeration off) it is 605 + 45 + 9 =
        /// 659.
        /// </summary>
        public int Length {
            get {
                var length = 605;
                length += PathNameLength;
                if (HasScale) length += 9;
                if (HasAeration) length += 36;
                return length;
            }
        }
    }

    [Serializable]
    public class ConfigData {
        public ConfigData() {
            Limite1 = 20;
            Limite2 = 50;
            MaxCables = 25;
            PathNameLength = 45;
            HasScale = true;
            // OldData gets its own defaults, so it is non-null after construction, while Emails
            // stays null until assigned.
            OldData = new ConfigOldData();
        }

        public string ServerAPI { get; set; }
        public string Username { get; set; }
        public string Token { get; set; }
        public string Directory { get; set; }
        public string Empresa { get; set; }
        public string Planta { get; set; }
        public int Limite1 { get; set; }
        public int Limite2 { get; set; }
        public List<ConfigDataEmail> Emails { get; set; }
        public int MaxCables { get; set; }
        public int PathNameLength { get; set; }
        public bool HasScale { get; set; }
        public bool HasAeration { get; set; }
        /// <summary>
        /// Same formula as ConfigOldData.Length. With the defaults plus aeration turned on it gives
        /// 659 + 36 = 695.
        /// </summary>
        public int Length {
            get {
                var length = 605;
                length += PathNameLength;
                if (HasScale) length += 9;
                if (HasAeration) length += 36;
                return length;
            }
        }
        public ConfigOldData OldData { get; set; }

        /// <summary>
        /// The constructor does not set these, so both start at 0.
        /// </summary>
        public int ExecutionHour { get; set; }
        public int ExecutionMinute { get; set; }

        public string ExportDirectory { get; set; }

        public string Mode { get; set; }
    }

    /// <summary>
    /// One e-mail recipient, with an on/off flag and an interval setting for temperature and
    /// another pair for resistance.
    /// </summary>
    [Serializable]
    public class ConfigDataEmail {
        public string Email { get; set; }
        public bool Temperature { get; set; }
        public ConfigDataEmailEvery TemperatureEvery { get; set; }
        public bool Resistance { get; set; }
        public ConfigDataEmailEvery ResistanceEvery { get; set; }
    }
}

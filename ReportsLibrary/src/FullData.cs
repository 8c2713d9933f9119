/*
 * Serializable aggregates. FullData bundles a ConfigData and a CustomerConfig with lists of plants
 * and recipients, and also holds its own company, plant, limit, cable count and mode fields.
 * EmailInfo keeps the send flags for each recipient. Reports holds two in-memory streams and a
 * midnight date.
 */
using System;
using System.Collections.Generic;

namespace ReportsLibrary
{
    [Serializable]
    public class FullData
    {
        public ConfigData ConfigData { get; set; }
        public CustomerConfig CustomerConfig { get; set; }
        public List<Plant> Plantas { get; set; }
        public List<EmailInfo> EmailsInfo { get; set; }

        /// <summary>
        /// These fields are separate from the matching ones inside ConfigData, and nothing in this
        /// class keeps the two sets in step.
        /// </summary>
        public string Empresa { get; set; }
        public string Planta { get; set; }
        public int MaxCables { get; set; }
        public int Limite1 { get; set; }
        public int Limite2 { get; set; }
        public string Mode { get; set; }
    }

    [Serializable]
    public class EmailInfo
    {
        public string Email { get; set; }
        public bool SendTemperature { get; set; }
        public bool SendResistance { get; set; }
    }

    [Serializable]
    public class Reports
    {
        public System.IO.MemoryStream Tem { get; set; }
        public System.IO.MemoryStream Res { get; set; }
        public DateTime LastMidnightDate { get; set; }
    }
}

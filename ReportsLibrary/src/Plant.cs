/*
 * Groups the control blocks of one plant. The first block sets the name, type and number. Every
 * block, first or added, is kept in FCB with a Rafter built from it.
 */
using System;
using System.Collections.Generic;

namespace ReportsLibrary {
    [Serializable]
    public class Plant {
        public Plant() { }
        public Plant(FileControlBlock config) {
            Name = config.NombrePlanta;
            Type = config.SiloFil;
            PlantNumber = config.NumPlanta;
            FCB = new List<FileControlBlock> { config };
            Rafters = new List<Rafter>();
            Rafters.Add(new Rafter(config));

            Deprecated1 = "1";
            Deprecated2 = 0;
        }

        /// <summary>
        /// Appends to FCB and Rafters together, so FCB[k] and Rafters[k] come from the same block.
        /// The block's plant name and number are not compared with this plant's.
        /// </summary>
        public void AddConfig(FileControlBlock config) {
            FCB.Add(config);
            Rafters.Add(new Rafter(config));
        }

        public string Name { get; set; }
        public string Type { get; set; }
        public string Deprecated1 { get; set; }
        public int Deprecated2 { get; set; }
        public int PlantNumber { get; set; }
        public List<FileControlBlock> FCB { get; set; }
        public List<Rafter> Rafters { get; set; }
        public DateTime Date { get; set; }

        public override string ToString() => $"{Name} (Plant: {PlantNumber})";
    }
}

/*
 * Reads a JSON config, then three binary files from the folder it names, and passes the assembled
 * FullData to Methods.GetReports, whose two results are written as workbooks. Read goes in a fixed
 * order: CONFIG.DAT into a CustomerConfig, then FCB.DAT records grouped into plants by plant
 * number, then TEMPERA.DAT, which is read by seeking to each cable's record number. The plants
 * built from FCB.DAT decide how many thermocouple records are read and in what order. Init catches
 * every exception raised on this path, so a failure never propagates to the caller.
 */
using Newtonsoft.Json;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Utils;

namespace ReportsLibrary {
    public class Program {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Bytes of one thermocouple record in TEMPERA.DAT: four Int16, a bool, one padding byte
        /// and a ThermocoupleDetail of 666 bytes.
        /// </summary>
        const int TemperaRecordLength = 676;

        /// <summary>
        /// Reads the plant's files and writes the temperature and resistance reports to the
        /// ExportDirectory. A failure is logged and ends with a non-zero Environment.ExitCode: the
        /// 3 or 4 that the readers set, else 1.
        /// </summary>
        public static void Init(string configFile, bool oldData) {
            try {
                var fullData = Read(configFile, oldData);
                var reports = Methods.GetReports(fullData);
                var exportDirectory = fullData.ConfigData.ExportDirectory;
                // CreateDirectory does nothing when the folder already exists, and WriteAllBytes
                // overwrites, so a rerun replaces both workbooks in place.
                Directory.CreateDirectory(exportDirectory);
                // The file names take the config's Planta, so "Norte" gives "Temperaturas
                // Norte.xlsx"; two configs with the same Planta and export folder overwrite each
                // other's reports.
                var temFile = Path.Combine(exportDirectory, $"Temperaturas {fullData.Planta}.xlsx");
                var resFile = Path.Combine(exportDirectory, $"Resistencias {fullData.Planta}.xlsx");
                File.WriteAllBytes(temFile, reports.Tem.ToArray());
                File.WriteAllBytes(resFile, reports.Res.ToArray());
                Logger.Info($"Reportes: {temFile}, {resFile}");
            } catch(Exception ex) {
                Logger.Error(ex, "No se generaron los reportes");
                if(Environment.ExitCode == 0) {
                    Environment.ExitCode = 1;
                }
            }
        }

        internal static FullData Read(string configFile, bool oldData) {
            var config = JsonConvert.DeserializeObject<ConfigData>(File.ReadAllText(configFile));
            // With oldData the whole config is rebuilt from OldData, and only ExportDirectory and
            // Mode are kept from the top level; a config without OldData throws here and ends in
            // the catch of Init.
            if(oldData) {
                var old = config.OldData;
                config = new ConfigData {
                    Directory = old.Directory,
                    Empresa = old.Empresa,
                    Planta = old.Planta,
                    Limite1 = old.Limite1,
                    Limite2 = old.Limite2,
                    MaxCables = old.MaxCables,
                    PathNameLength = old.PathNameLength,
                    HasScale = old.HasScale,
                    HasAeration = old.HasAeration,
                    ExportDirectory = config.ExportDirectory,
                    Mode = config.Mode
                };
            }

            CustomerConfig customerConfig;
            // CustomerConfig receives the config after the old-data swap, so it sees the layout
            // settings of whichever installation is being read.
            using(var reader = new BinaryReader(File.OpenRead(Path.Combine(config.Directory, "CONFIG.DAT")))) {
                customerConfig = new CustomerConfig(reader, config);
            }

            var plants = new List<Plant>();
            using(var reader = new BinaryReader(File.OpenRead(Path.Combine(config.Directory, "FCB.DAT")))) {
                // The loop stops only when the position reaches the stream length, so each
                // FileControlBlock must consume exactly one record or every later record is
                // misread.
                while(reader.BaseStream.Position < reader.BaseStream.Length) {
                    var fcb = new FileControlBlock(reader, config.MaxCables);
                    // Records with the same NumPlanta merge into one Plant: the first creates it
                    // and later ones go to AddConfig, so plants keep the order in which they first
                    // appear.
                    var plant = plants.FirstOrDefault(p => p.PlantNumber == fcb.NumPlanta);
                    if(plant == null) {
                        plants.Add(new Plant(fcb));
                    } else {
                        plant.AddConfig(fcb);
                    }
                }
            }

            var temperaFile = Path.Combine(config.Directory, "TEMPERA.DAT");
            // The last write time of TEMPERA.DAT becomes the date of every plant.
            var date = File.GetLastWriteTime(temperaFile);
            using(var reader = new BinaryReader(File.OpenRead(temperaFile))) {
                foreach(var plant in plants) {
                    plant.Date = date;
                    Logger.Info($"{plant}: {plant.Type}, {plant.Rafters.Count} filas");
                    foreach(var rafter in plant.Rafters) {
                        for(int i = 0; i < rafter.Cables.Count; i++) {
                            var thermocouples = rafter.Cables[i].Thermocouples;
                            // A cable's readings start at its record number times 676 bytes, so
                            // record 12 starts at byte 8112, and the following records belong to
                            // the same cable.
                            reader.BaseStream.Seek((long)rafter.RecNumTem[i] * TemperaRecordLength, SeekOrigin.Begin);
                            for(int tc = 0; tc < thermocouples.Count; tc++) {
                                // Existing entries are replaced, so the thermocouple count already
                                // set when the plant was built decides how many records are read.
                                thermocouples[tc] = ReadThermocouple(reader);
                            }
                        }
                        if(!IsSilo(plant)) {
                            // Lengths lists the thermocouple count of each cable in CableOrders
                            // order; First throws if a name in CableOrders matches no
                            // PhysicalNumber.
                            rafter.Lengths = rafter.CableOrders
                                .Select(name => rafter.Cables.First(c => c.PhysicalNumber == name).Thermocouples.Count)
                                .ToList();
                        }
                        Logger.Info($"  {rafter}");
                        rafter.Cables.ForEach(cable => Logger.Info($"    {cable}"));
                    }
                }
            }

            return new FullData {
                ConfigData = config,
                CustomerConfig = customerConfig,
                Plantas = plants,
                Empresa = config.Empresa,
                Planta = config.Planta,
                MaxCables = config.MaxCables,
                Limite1 = config.Limite1,
                Limite2 = config.Limite2,
                Mode = config.Mode
            };
        }

        /// <summary>
        /// The match ignores case, so "silo" and "Silo" both count, and a null Type gives false.
        /// </summary>
        internal static bool IsSilo(Plant plant) => string.Equals(plant.Type, "SILO", StringComparison.OrdinalIgnoreCase);

        static Thermocouple ReadThermocouple(BinaryReader reader) {
            // Object initializers run in textual order, so the four Int16 values and the bool are
            // read in record order.
            var thermocouple = new Thermocouple {
                Value = reader.ReadInt16(),
                Resistance = reader.ReadInt16(),
                Difference = reader.ReadInt16(),
                Increase = reader.ReadInt16(),
                IsEmpty = reader.ReadBoolean()
            };
            reader.BaseStream.Seek(1, SeekOrigin.Current); // Padding
            thermocouple.Details = new ThermocoupleDetail(reader);
            return thermocouple;
        }
    }
}

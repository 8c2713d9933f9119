// Stand-in for the grain-silo thermometry system, which is not here. It writes a sample
// installation into the folder given as its argument: CONFIG.DAT, FCB.DAT and TEMPERA.DAT in the
// current layout, the same in the old layout in the subfolder "Antiguo", and a config.json for
// ReportBuilder. The records are written in the layouts that ReportsLibrary reads.
using Newtonsoft.Json;
using ReportsLibrary;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace ThermometrySystem {
    public class Program {
        const short TemperaTope = 30;
        const short IncremenTope = 3;

        class Block {
            public string Planta;
            public string SiloFil;
            public short NumFila;
            public byte NumPlanta;
            public short NumMid;
            public byte[] Cables;
            public byte[] CantTc;
            // Physical cable numbers in the order their records lie in TEMPERA.DAT.
            public byte[] DataOrder;
        }

        // The two plants are interleaved. MID 3 is not enabled in CONFIG.DAT.
        static readonly Block[] Blocks = {
            new Block { Planta = "Silos Norte", SiloFil = "SILO", NumFila = 1, NumPlanta = 1, NumMid = 1,
                Cables = new byte[] { 1, 2, 3 }, CantTc = new byte[] { 8, 8, 6 }, DataOrder = new byte[] { 1, 2, 3 } },
            new Block { Planta = "Celdas Sur", SiloFil = "Celda", NumFila = 1, NumPlanta = 2, NumMid = 2,
                Cables = new byte[] { 5, 6, 7 }, CantTc = new byte[] { 4, 5, 4 }, DataOrder = new byte[] { 6, 5, 7 } },
            new Block { Planta = "Silos Norte", SiloFil = "SILO", NumFila = 2, NumPlanta = 1, NumMid = 1,
                Cables = new byte[] { 1, 2, 3, 4 }, CantTc = new byte[] { 8, 8, 6, 5 }, DataOrder = new byte[] { 3, 1, 4, 2 } },
            new Block { Planta = "Celdas Sur", SiloFil = "Celda", NumFila = 2, NumPlanta = 2, NumMid = 3,
                Cables = new byte[] { 5, 6 }, CantTc = new byte[] { 4, 5 }, DataOrder = new byte[] { 5, 6 } },
        };

        static void Main(string[] args) {
            Write(Path.GetFullPath(args[0]));
        }

        public static void Write(string folder) {
            var oldFolder = Path.Combine(folder, "Antiguo");
            WriteInstallation(folder, 45, true, false, 25);
            WriteInstallation(oldFolder, 30, false, true, 20);
            var config = new ConfigData {
                Directory = folder,
                ExportDirectory = Path.Combine(folder, "Reportes"),
                Empresa = "Acopios del Sur",
                Planta = "Planta Centro",
                OldData = new ConfigOldData {
                    Directory = oldFolder,
                    Empresa = "Acopios del Sur",
                    Planta = "Planta Centro antigua",
                    MaxCables = 20,
                    PathNameLength = 30,
                    HasScale = false,
                    HasAeration = true
                }
            };
            File.WriteAllText(Path.Combine(folder, "config.json"), JsonConvert.SerializeObject(config, Formatting.Indented));
        }

        static void WriteInstallation(string folder, int pathNameLength, bool hasScale, bool hasAeration, int maxCables) {
            Directory.CreateDirectory(folder);
            using(var writer = new BinaryWriter(File.Create(Path.Combine(folder, "CONFIG.DAT")))) {
                WriteConfig(writer, pathNameLength, hasScale, hasAeration);
            }
            using(var fcb = new BinaryWriter(File.Create(Path.Combine(folder, "FCB.DAT"))))
            using(var tempera = new BinaryWriter(File.Create(Path.Combine(folder, "TEMPERA.DAT")))) {
                int rec = 0;
                for(int b = 0; b < Blocks.Length; b++) {
                    var block = Blocks[b];
                    var recNumTem = new int[block.Cables.Length];
                    foreach(var cable in block.DataOrder) {
                        int i = Array.IndexOf(block.Cables, cable);
                        recNumTem[i] = rec;
                        for(int tc = 1; tc <= block.CantTc[i]; tc++) {
                            WriteThermocouple(tempera, b, cable, tc, block.CantTc[i], rec++);
                        }
                    }
                    WriteBlock(fcb, block, maxCables, recNumTem, (short)b);
                }
            }
        }

        static void WriteText(BinaryWriter writer, string text, int length) {
            writer.Write(Encoding.ASCII.GetBytes(text.PadRight(length).Substring(0, length)));
        }

        static void WriteShorts(BinaryWriter writer, int count, Func<int, int> value) {
            for(int i = 0; i < count; i++) {
                writer.Write((short)value(i));
            }
        }

        static void WriteFlags(BinaryWriter writer, int count, Func<int, bool> value) {
            for(int i = 0; i < count; i++) {
                writer.Write(value(i));
                writer.Write((byte)0); // Padding
            }
        }

        static void WriteConfig(BinaryWriter writer, int pathNameLength, bool hasScale, bool hasAeration) {
            WriteText(writer, "Acopios del Sur", 25);
            WriteText(writer, "TERMO", 8);
            WriteText(writer, @"C:\TERMO\DATOS", pathNameLength);
            for(int t = 0; t < 3; t++) {
                if(hasScale) {
                    writer.Write((byte)5);
                    writer.Write(t == 0);
                    writer.Write((byte)0); // Padding
                }
                writer.Write((byte)(t + 1));
                writer.Write(t == 0);
                writer.Write((byte)0); // Padding
                WriteShorts(writer, 4, i => i % 2 == 0 ? 1 : 27);
                writer.Write(new byte[6]);
                writer.Write((byte)2);
                WriteShorts(writer, 16, i => i % 2 == 0 ? 1 : 8);
            }
            writer.Write(TemperaTope);
            writer.Write(IncremenTope);
            writer.Write((short)3);
            WriteShorts(writer, 100, i => i < 3 ? 30 : 0);
            WriteShorts(writer, 4, i => 10 * (i + 1));
            writer.Write(true);
            writer.Write((byte)0); // Padding
            WriteShorts(writer, 3, i => i + 3);
            WriteFlags(writer, 100, i => i == 1 || i == 2);
            if(hasAeration) {
                WriteFlags(writer, 15, i => i < 2);
                WriteShorts(writer, 3, i => 2);
            }
        }

        static void WriteBlock(BinaryWriter writer, Block block, int maxCables, int[] recNumTem, short recNumFcb) {
            int cables = block.Cables.Length;
            Func<Func<int, int>, byte[]> bytes = value => Enumerable.Range(0, maxCables).Select(i => (byte)(i < cables ? value(i) : 0)).ToArray();
            WriteText(writer, block.Planta, 15);
            WriteText(writer, block.SiloFil, 8);
            writer.Write(block.NumFila);
            writer.Write((byte)cables);
            writer.Write(bytes(i => block.CantTc[i]));
            writer.Write(bytes(i => block.Cables[i]));
            writer.Write((short)1);
            writer.Write((short)block.CantTc.Sum(c => c));
            writer.Write((short)0);
            WriteText(writer, "A", 1);
            writer.Write((byte)0);
            writer.Write(block.NumPlanta);
            writer.Write(recNumFcb);
            writer.Write((byte)18);
            writer.Write((byte)12);
            writer.Write(bytes(i => i + 1));
            writer.Write(bytes(i => 0));
            for(int i = 0; i < maxCables; i++) {
                writer.Write(i < cables ? recNumTem[i] : 0);
            }
            WriteShorts(writer, maxCables, i => i < cables ? recNumTem[i] : 0);
            WriteShorts(writer, maxCables, i => i < cables ? recNumTem[i] + block.CantTc[i] - 1 : 0);
            writer.Write(block.NumMid);
        }

        /// <summary>
        /// Plain readings follow the record number; a few thermocouples are set apart so the sample
        /// holds each failure code and each colour of the reports.
        /// </summary>
        static void WriteThermocouple(BinaryWriter writer, int block, int cable, int tc, int count, int rec) {
            int value = 12 + rec % 10, resistance = 100 + rec, difference = 7 + rec % 9, increase = 0;
            if(block == 0 && cable == 1) {
                // At, above and near TemperaTope, then an increase at IncremenTope.
                if(tc == 1) value = TemperaTope;
                if(tc == 2) value = TemperaTope + 1;
                if(tc == 3) value = TemperaTope - 3;
                if(tc == 4) increase = IncremenTope;
            }
            if(block == 0 && cable == 2) {
                if(tc == 1) difference = 3;
                if(tc == 2) difference = 16;
            }
            // Failure codes -1 to -5 on 5 of 6 thermocouples.
            if(block == 0 && cable == 3 && tc <= 5) resistance = -tc;
            if(block == 1 && cable == 6 && tc <= 2) resistance = tc == 1 ? -1 : -3;
            if(block == 1 && cable == 7) resistance = tc % 2 == 1 ? -2 : -4;
            if(block == 2 && cable == 3 && tc == 1) resistance = -2;
            if(block == 2 && cable == 4) resistance = -5;

            writer.Write((short)value);
            writer.Write((short)resistance);
            writer.Write((short)difference);
            writer.Write((short)increase);
            writer.Write(tc >= count - 1); // Without grain at the top of the cable
            writer.Write((byte)0); // Padding
            for(int i = 0; i < 37; i++) writer.Write(i == 0 ? rec + 0.5f : -7f);
            for(int i = 0; i < 37; i++) writer.Write(i == 0 ? 20.25f : -7f);
            for(int i = 0; i < 37; i++) writer.Write(i == 0 ? 1000 + rec : -7);
            WriteShorts(writer, 37, i => i == 0 ? 0xA0 + rec : -7);
            WriteFlags(writer, 37, i => i == 0 ? rec % 2 == 0 : true);
            WriteFlags(writer, 37, i => i == 0 ? resistance == -1 : true);
        }
    }
}

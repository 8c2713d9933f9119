/*
 * Reads one binary file control block from the reader's current position. maxCables sets the
 * length of every per-cable array, while CantCables says how many of those slots are in use. Only
 * the slots in use feed CableNameInfo and Order. Any failure sets the process exit code to 3 and
 * rethrows wrapped with maxCables, leaving the reader partly advanced.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ReportsLibrary {
    [Serializable]
    public class FileControlBlock {
        public FileControlBlock() { }
        /// <summary>
        /// maxCables must match the array width used in the file; a wrong value misaligns every
        /// field after CantCables.
        /// </summary>
        public FileControlBlock(BinaryReader reader, int maxCables) {
            try {
                NombrePlanta = new String(reader.ReadChars(15)).Trim();
                SiloFil = new String(reader.ReadChars(8)).Trim();
                NumFila = reader.ReadInt16();
                CantCables = reader.ReadByte();
                CantTc = reader.ReadBytes(maxCables);
                NomCables = reader.ReadBytes(maxCables);
                TcInicio = reader.ReadInt16();
                TcFin = reader.ReadInt16();
                TabOfsetCab = reader.ReadInt16();
                // A single character, kept untrimmed.
                TablerSufix = new String(reader.ReadChars(1));
                MedTriple = reader.ReadByte();
                NumPlanta = reader.ReadByte();
                RecNumFcb = reader.ReadInt16();
                AmbDia = reader.ReadByte();
                AmbNoche = reader.ReadByte();
                MandoAB = reader.ReadBytes(maxCables);
                OffsetTc = reader.ReadBytes(maxCables);
                RecNumTem = new List<int>();
                CableNameInfo = new List<FileControlBlockCableOrder>();
                for(int i = 0; i < maxCables; i++) {
                    int recNumTem = reader.ReadInt32();
                    RecNumTem.Add(recNumTem);
                    // Slots past CantCables are still read to keep alignment but are not paired
                    // with a cable name.
                    if(i < CantCables) {
                        CableNameInfo.Add(new FileControlBlockCableOrder() { RecNumTem = recNumTem, Index = NomCables[i] });
                    }
                }
                // Order lists cable names sorted by RecNumTem, and OrderBy is stable, so ties keep
                // file order. For example, names 5, 2, 7 with RecNumTem 300, 100, 200 give Order
                // 2, 7, 5.
                Order = CableNameInfo
                    .OrderBy(o => o.RecNumTem)
                    .Select(o => o.Index)
                    .ToList();
                RecPrimTcMid = new List<short>();
                for(int i = 0; i < maxCables; i++) {
                    RecPrimTcMid.Add(reader.ReadInt16());
                }
                RecUltTcMid = new List<short>();
                for(int i = 0; i < maxCables; i++) {
                    RecUltTcMid.Add(reader.ReadInt16());
                }
                NumMid = reader.ReadInt16();
            } catch(Exception ex) {
                Environment.ExitCode = 3;
                throw new Exception($"FileControlBlock error: maxCables = {maxCables}", ex);
            }
        }

        public List<FileControlBlockCableOrder> CableNameInfo { get; set; }
        public List<int> Order { get; set; }
        public string NombrePlanta { get; set; }
        public string SiloFil { get; set; }
        public short NumFila { get; set; }
        public byte CantCables { get; set; }
        public byte[] CantTc { get; set; }
        public byte[] NomCables { get; set; }
        public short TcInicio { get; set; }
        public short TcFin { get; set; }
        public short TabOfsetCab { get; set; }
        public string TablerSufix { get; set; }
        public byte MedTriple { get; set; }
        public byte NumPlanta { get; set; }
        public short RecNumFcb { get; set; }
        public byte AmbDia { get; set; }
        public byte AmbNoche { get; set; }
        public byte[] MandoAB { get; set; }
        public byte[] OffsetTc { get; set; }
        public List<int> RecNumTem { get; set; }
        public List<short> RecPrimTcMid { get; set; }
        public List<short> RecUltTcMid { get; set; }
        public short NumMid { get; set; }

        public override string ToString() => $"Silo: {SiloFil}, Num: {NumFila}, Cables: {CantCables} (MID: {NumMid})";
    }
}

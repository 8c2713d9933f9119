/*
 * Builds a Rafter from a FileControlBlock by copying its fields, then gives each cable in use a
 * Cable with its thermocouple list, numbers and offset. RecNumTem, RecPrimTcMid, RecUltTcMid and
 * CableOrders are assigned by reference, so they are the same list objects as the block's and
 * edits show in both. Cable is a plain holder with a fixed-width text form.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ReportsLibrary {
    [Serializable]
    public class Rafter {
        public Rafter() { }
        public Rafter(FileControlBlock config) {
            try {
                SiloFil = config.SiloFil;
                NumFila = config.NumFila;
                TcInicio = config.TcInicio;
                TcFin = config.TcFin;
                TabOfsetCab = config.TabOfsetCab;
                TablerSufix = config.TablerSufix;
                MedTriple = config.MedTriple;
                NumPlanta = config.NumPlanta;
                RecNumFcb = config.RecNumFcb;
                AmbDia = config.AmbDia;
                AmbNoche = config.AmbNoche;
                RecNumTem = config.RecNumTem;
                RecPrimTcMid = config.RecPrimTcMid;
                RecUltTcMid = config.RecUltTcMid;
                NumMid = config.NumMid;
                CableOrders = config.Order;
                this.Cables = new List<Cable>();
                // Uses the first CantCables entries of CantTc, NomCables, MandoAB and OffsetTc, so
                // CantTc[0] = 12 gives the first cable 12 entries. An index past an array's end
                // lands in the catch, which sets exit code 4.
                for(int i = 0; i < config.CantCables; i++) {
                    Cables.Add(new Cable() {
                        Thermocouples = Enumerable.Repeat(new Thermocouple(), config.CantTc[i]).ToList(),
                        PhysicalNumber = config.NomCables[i],
                        ControlNumber = config.MandoAB[i],
                        StartsFrom = config.OffsetTc[i]
                    });
                }
            } catch(Exception ex) {
                Environment.ExitCode = 4;
                throw new Exception($"FileControlBlock error: Cantidad de cables = {config.CantCables}", ex);
            }
        }
        
        public List<int> CableOrders { get; set; }
        public string SiloFil { get; set; }
        public short NumFila { get; set; }
        public List<Cable> Cables { get; set; }
        public short TcInicio { get; set; }
        public short TcFin { get; set; }
        public short TabOfsetCab { get; set; }
        public string TablerSufix { get; set; }
        public byte MedTriple { get; set; }
        public byte NumPlanta { get; set; }
        public short RecNumFcb { get; set; }
        public byte AmbDia { get; set; }
        public byte AmbNoche { get; set; }
        public List<int> RecNumTem { get; set; }
        public List<short> RecPrimTcMid { get; set; }
        public List<short> RecUltTcMid { get; set; }
        public short NumMid { get; set; }
        
        /// <summary>
        /// The constructor leaves this null.
        /// </summary>
        public List<int> Lengths { get; set; }

        public override string ToString() => $"{SiloFil} {NumFila}, {TcInicio}-{TcFin}, Cables: {Cables.Count().ToString("D2")} (MID: {NumMid})";
    }

    [Serializable]
    public class Cable {
        public Cable() { }
        public List<Thermocouple> Thermocouples { get; set; }
        public int PhysicalNumber { get; set; }
        public int ControlNumber { get; set; }
        public int StartsFrom { get; set; }

        /// <summary>
        /// D2 pads each number to at least two digits, so 3 becomes "03".
        /// </summary>
        public override string ToString() => $"{Thermocouples.Count().ToString("D2")}, {PhysicalNumber.ToString("D2")}, {ControlNumber.ToString("D2")}, {StartsFrom.ToString("D2")}"; }
}

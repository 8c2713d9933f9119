/*
 * Decodes a fixed binary configuration record into plain serializable objects. CustomerConfig
 * reads its header strings, then three Tablero blocks, then numeric settings and per-point flags.
 * Each Tablero reads its own fields and four Circuit blocks from the same reader. Every read is
 * positional, so the reader must sit at the start of the record and the calls must run in exactly
 * this order; adding, removing or resizing one read shifts every field after it. The flags in
 * ConfigData decide whether the optional scale and aeration fields are present, so they must
 * describe the file being read.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ReportsLibrary {
    [Serializable]
    public class Tablero {
        public Tablero() { }
        /// <summary>
        /// Consumes 18 bytes, or 21 when HasScale is set, before the four Circuit reads; the
        /// optional three come first. The Seek calls skip pad bytes, so the stream must be
        /// seekable.
        /// </summary>
        public Tablero(BinaryReader reader, ConfigData data) {
            if(data.HasScale) {
                BalanPromedio = reader.ReadByte();
                BalanEnab = reader.ReadBoolean();
                reader.BaseStream.Seek(1, SeekOrigin.Current); // Padding
            }
            Puerto = reader.ReadByte();
            Enabled = reader.ReadBoolean();
            reader.BaseStream.Seek(1, SeekOrigin.Current); // Padding
            PrimFila = reader.ReadInt16();
            UltFila = reader.ReadInt16();
            PrimTc = reader.ReadInt16();
            UltTc = reader.ReadInt16();
            // Six raw bytes, kept unparsed.
            TiMing = reader.ReadBytes(6);
            CantRemotosNAI = reader.ReadByte();
            Circuito = new List<Circuit>();
            for(int i = 0; i < 4; i++) {
                Circuito.Add(new Circuit(reader));
            }
        }
        
        public byte BalanPromedio { get; set;}
        public bool BalanEnab { get; set;}
        public byte Puerto { get; set;}
        public bool Enabled { get; set;}
        public short PrimFila { get; set;}
        public short UltFila { get; set;}
        public short PrimTc { get; set;}
        public short UltTc { get; set;}
        public byte[] TiMing { get; set;}
        public byte CantRemotosNAI { get; set;}
        public List<Circuit> Circuito { get; set;}
        public override string ToString() => string.Format("Enabled: {0} Puerto: {1} ({2}-{3}) ({4}-{5})", Enabled, Puerto, PrimFila, UltFila, PrimTc, UltTc);
    }
    
    [Serializable]
    public class CustomerConfig {
        public CustomerConfig() { }
        /// <summary>
        /// ReadChars counts characters in the reader's encoding, so len equals the byte count only
        /// for single-byte text. Trim then drops surrounding whitespace, so "ABC   " becomes "ABC".
        /// </summary>
        string GetString(BinaryReader reader, int len) => new String(reader.ReadChars(len)).Trim();
        public CustomerConfig(BinaryReader reader, ConfigData data) {
            Empresa = GetString(reader, 25);
            Programa = GetString(reader, 8);
            // The path field's width varies, so it comes from data rather than a constant.
            PathName = GetString(reader, data.PathNameLength);
            Tablero = new List<Tablero>();
            for(int i = 0; i < 3; i++) {
                Tablero.Add(new Tablero(reader, data));
            }
            TemperaTope = reader.ReadInt16();
            IncremenTope = reader.ReadInt16();
            CantMID = reader.ReadInt16();
            PuntosMid = new List<short>();
            // Always reads 100 values whatever CantMID holds, so the record width stays fixed.
            for(int i = 0; i < 100; i++) {
                PuntosMid.Add(reader.ReadInt16());
            }
            TiempoResis = reader.ReadInt16();
            TiempoTemper = reader.ReadInt16();
            TiempoCorto = reader.ReadInt16();
            Numred = reader.ReadInt16();
            MedContinua = reader.ReadBoolean();
            reader.BaseStream.Seek(1, SeekOrigin.Current); // Padding
            ReiteraMax = reader.ReadInt16();
            VecesJref = reader.ReadInt16();
            TimeoutPC = reader.ReadInt16();
            MIDEnabled = new List<bool>();
            // Each flag takes two bytes, a bool and a pad, so this loop consumes 200 bytes.
            for(int i = 0; i < 100; i++) {
                MIDEnabled.Add(reader.ReadBoolean());
                reader.BaseStream.Seek(1, SeekOrigin.Current); // Padding
            }
            // Without aeration these 36 bytes are absent. MidAirEnabled then stays null and the
            // three counts stay zero, so readers of MidAirEnabled must allow for null.
            if(data.HasAeration) {
                MidAirEnabled = new List<bool>();
                for(int i = 0; i < 15; i++) {
                    MidAirEnabled.Add(reader.ReadBoolean());
                    reader.BaseStream.Seek(1, SeekOrigin.Current); // Padding
                }
                CantMidAir = reader.ReadInt16();
                CantProgVent = reader.ReadInt16();
                IntervaloAir = reader.ReadInt16();
            }
        }

        public string Empresa { get; set;}
        public string Programa { get; set;}
        public string PathName { get; set;}
        public List<Tablero> Tablero { get; set;}
        public short TemperaTope { get; set;}
        public short IncremenTope { get; set;}
        public short CantMID { get; set;}
        public List<short> PuntosMid { get; set;}
        public short TiempoResis { get; set;}
        public short TiempoTemper { get; set;}
        public short TiempoCorto { get; set;}
        public short Numred { get; set;}
        public bool MedContinua { get; set;}
        public short ReiteraMax { get; set;}
        public short VecesJref { get; set;}
        public short TimeoutPC { get; set;}
        public List<bool> MIDEnabled { get; set;}
        public List<bool> MidAirEnabled { get; set;}
        public short CantMidAir { get; set;}
        public short CantProgVent { get; set;}
        public short IntervaloAir { get; set;}
    }
}

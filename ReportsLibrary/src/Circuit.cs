/*
 * Holds four Int16 range bounds, read in order from a binary stream or created empty, and prints
 * them as two ranges.
 */
using System;
using System.IO;

namespace ReportsLibrary {
    [Serializable]
    public class Circuit {
        public Circuit() { }
        /// <summary>
        /// Consumes exactly 8 bytes in field order, so Tablero can read its four records back to
        /// back.
        /// </summary>
        public Circuit(BinaryReader reader) {
            PrimFila = reader.ReadInt16();
            UltFila = reader.ReadInt16();
            PrimTc = reader.ReadInt16();
            UltTc = reader.ReadInt16();
        }

        public short PrimFila { get; set;}
        public short UltFila { get; set;}
        public short PrimTc { get; set;}
        public short UltTc { get; set;}

        public override string ToString() => string.Format("Fila: ({0}-{1}) TC: ({2}-{3})", PrimFila, UltFila, PrimTc, UltTc);
    }
}

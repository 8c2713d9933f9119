/*
 * Parses one thermocouple record from a binary stream. The record is six consecutive blocks of 37
 * values each, and only the first value of every block is kept. The blocks are read in order as
 * float, float, int32 and int16, then two blocks of one-byte booleans, each followed by a skipped
 * padding byte.
 */
using System;
using System.IO;

namespace ReportsLibrary {
    [Serializable]
    public class ThermocoupleDetail {
        public ThermocoupleDetail() { }

        /// <summary>
        /// Consumes 37 × (4 + 4 + 4 + 2 + 2 + 2) = 666 bytes and leaves the reader just past the
        /// record. A stream that is too short makes a read throw EndOfStreamException.
        /// </summary>
        public ThermocoupleDetail(BinaryReader reader) {
            int espacios = 37;
            for (int espacio = 0; espacio < espacios * 6; espacio++) {
                if (espacio < espacios) {
                    var f_value = reader.ReadSingle();
                    if (espacio == 0) {
                        LM35 = f_value;
                    }
                } else if (espacio < espacios * 2) {
                    var f_value = reader.ReadSingle();
                    if (espacio == espacios) {
                        JRef = f_value;
                    }
                } else if (espacio < espacios * 3) {
                    var i_value = reader.ReadInt32();
                    if (espacio == espacios * 2) {
                        Return = i_value;
                    }
                } else if (espacio < espacios * 4) {
                    // Formatted as uppercase hex with at least two digits, so 10 becomes "0A" and
                    // a negative short such as -1 becomes "FFFF".
                    var h_value = reader.ReadInt16().ToString("X2");
                    if (espacio == espacios * 3) {
                        ManAB = h_value;
                    }
                } else if (espacio < espacios * 5) {
                    var b_value = reader.ReadBoolean();
                    // Skips the padding byte so each boolean slot spans two bytes. This needs a
                    // base stream that supports seeking.
                    reader.BaseStream.Seek(1, SeekOrigin.Current);
                    if (espacio == espacios * 4) {
                        Green = b_value;
                    }
                } else {
                    var g_value = reader.ReadBoolean();
                    reader.BaseStream.Seek(1, SeekOrigin.Current);
                    if (espacio == espacios * 5) {
                        BadReturn = g_value;
                    }
                }
            }
        }

        public float LM35 { get; set; }
        public float JRef { get; set; }
        public int Return { get; set; }
        public string ManAB { get; set; }
        public bool Green { get; set; }
        public bool BadReturn { get; set; }

        public override string ToString() {
            return string.Format("JRef: {0}, LM35: {1}, ManAB: {2}, Green: {3}, BadReturn: {4}, Return: {5}", JRef, LM35, ManAB, Green, BadReturn, Return);
        }
    }
}

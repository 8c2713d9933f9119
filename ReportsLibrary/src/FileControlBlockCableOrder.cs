using System;

namespace ReportsLibrary {
    [Serializable]
    public class FileControlBlockCableOrder {
        public int RecNumTem { get; set; }
        public int Index { get; set; }
    }
}

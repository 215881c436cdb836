/*
 * Declares a COM interop value type that carries one trade or order update as a flat record: text
 * fields cross the boundary as BSTRs, and numbers as 32-bit ints, 16-bit shorts or 8-byte doubles.
 * Because the layout is sequential, each field's order and type fix its byte offset, so the struct
 * only matches the unmanaged record while declarations stay exactly as they are.
 */
namespace SterlingLib
{
    /// <summary>
    /// The fixed GUID identifies this record type to COM, so it stays tied to this exact set and
    /// order of fields.
    /// </summary>
    [global::System.Runtime.InteropServices.GuidAttribute("5D4A5544-619F-48AB-8E64-0CAB14A92F6F")]
    [global::System.Runtime.InteropServices.StructLayoutAttribute(global::System.Runtime.InteropServices.LayoutKind.Sequential, Pack=8)]
    public struct structSTITradeUpdate
    {
        /// <summary>
        /// Each BStr field marshals as a pointer to a length-prefixed COM string, so it takes
        /// pointer size (8 bytes in a 64-bit process), and a null string becomes a null pointer.
        /// </summary>
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrAction;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrUserId;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrAccount;
        public int nSeqNo;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrSide;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrSymbol;
        /// <summary>
        /// In a 64-bit process nQuantity and nLvsQuantity fill offsets 48 and 52, so fExecPrice
        /// starts at 56 with no padding.
        /// </summary>
        public int nQuantity;
        public int nLvsQuantity;
        public double fExecPrice;
        public double fLmtPrice;
        public double fStpPrice;
        /// <summary>
        /// nPriceType at offset 80 leaves 4 bytes of padding before the pointer-sized bstrClOrderId
        /// at 88.
        /// </summary>
        public int nPriceType;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrClOrderId;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrExchClOrderId;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrExchOrderId;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrExchExecId;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrTif;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrDestination;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrExecBroker;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrExecInst;
        /// <summary>
        /// These time values are plain strings, not DateTime, so this struct enforces no format on
        /// them.
        /// </summary>
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrOrderTime;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrTradeTime;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrUpdateTime;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrLogMessage;
        /// <summary>
        /// These three ints take offsets 184, 188 and 192 in a 64-bit process, and 4 padding bytes
        /// follow before bstrAccountType at 200.
        /// </summary>
        public int nOrderRecordId;
        public int nTradeRecordId;
        public int nDbsNo;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrAccountType;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrSpecialist;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrContra;
        /// <summary>
        /// These three 16-bit fields take 6 bytes at offsets 224 to 229, then 2 padding bytes align
        /// bstrInstrument to 232 in a 64-bit process.
        /// </summary>
        public short bPossDupe;
        public short bClearable;
        public short bEcnFee;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrInstrument;
        /// <summary>
        /// These doubles land on 8-byte boundaries at 240 and 248 without padding.
        /// </summary>
        public double fDiscretion;
        public double fPegDiff;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrBatchId;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrUnderlying;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrMaturity;
        /// <summary>
        /// In a 64-bit process fStrikePrice is at 280, between the pointer-sized bstrMaturity at
        /// 272 and bstrOpenClose at 288.
        /// </summary>
        public double fStrikePrice;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrOpenClose;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrPutCall;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrCoverUncover;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrCurrency;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrSettCurrency;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrFutSettDate;
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrLiquidity;
        /// <summary>
        /// As the last field at offset 344, this field makes the 64-bit struct 352 bytes in size,
        /// and any added, removed or reordered field changes every offset after it.
        /// </summary>
        [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.BStr)]
        public string bstrExchOrderId2;
    }
}

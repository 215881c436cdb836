namespace SterlingLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// One streaming quote. A b... flag is 1 when its price is in this update; sizes are signed
    /// 32-bit values.
    /// </summary>
    [Guid("094094BB-1041-4EF7-A15D-84B45252EE64")]
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct structSTIQuoteUpdate
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrSymbol;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrBidExch;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrAskExch;
        public double fBidPrice;
        public double fAskPrice;
        public int nBidSize;
        public int nAskSize;
        public double fLastPrice;
        public int nLastSize;
        public double fVwap;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrHaltResumeStatus;
        public short bBidPrice;
        public short bAskPrice;
        public short bLastPrice;
    }

    /// <summary>
    /// The state of a symbol when it is registered. A b... flag is 1 when its price is known.
    /// </summary>
    [Guid("C86E3EA9-883F-48F5-BA73-0A23F5C8CB0D")]
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct structSTIQuoteSnap
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrSymbol;
        public double fBidPrice;
        public int nBidSize;
        public double fAskPrice;
        public int nAskSize;
        public double fLastPrice;
        public int nLastSize;
        public int nCumVolume;
        public double fVwap;
        public double fOpenPrice;
        public double fHighPrice;
        public double fLowPrice;
        public double fClosePrice;
        public short bBidPrice;
        public short bAskPrice;
        public short bLastPrice;
        public short bOpenPrice;
        public short bHighPrice;
        public short bLowPrice;
    }

    /// <summary>
    /// An order as submitted or replaced: side "B" or "S", nPriceType and bstrTif as the
    /// wrapper's PriceType and TIF give them.
    /// </summary>
    [Guid("42B0DD2D-48AD-4796-B0FD-97E6BFFD04FF")]
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct structSTIOrder
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrAccount;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrSymbol;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrSide;
        public int nQuantity;
        public double fLmtPrice;
        public int nPriceType;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrTif;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrDestination;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrListingExch;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrClOrderId;
    }

    /// <summary>
    /// A change of an order's state. bstrUpdateTime is yyyyMMddHHmmss.
    /// </summary>
    [Guid("AEDCF82D-D3B5-4EC3-89D1-FB6A80BC20E4")]
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct structSTIOrderUpdate
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrClOrderId;
        public int nOrderRecordId;
        public int nOrderStatus;
        public int nQuantity;
        public int nLvsQuantity;
        public int nCumExecQuantity;
        public double fLmtPrice;
        public double fAvgExecPrice;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrExchOrderId;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrUpdateTime;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrLogMessage;
    }

    /// <summary>
    /// A request the terminal refused, with its reason code and text.
    /// </summary>
    [Guid("D6CDEA7B-D4E0-4319-BDC4-6F05CD6CCBD9")]
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct structSTIOrderReject
    {
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrClOrderId;
        public int nRejectReason;
        [MarshalAs(UnmanagedType.BStr)]
        public string bstrText;
    }

    /// <summary>
    /// Passed through by its event; no code reads its fields.
    /// </summary>
    [Guid("C1820019-656B-4C77-8B6C-2E48C9E64D8D")]
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct structSTIOrderConfirm
    {
    }

    /// <summary>
    /// Passed through by its event; no code reads its fields.
    /// </summary>
    [Guid("666CB981-3B5B-494F-8BE2-A2A27CCC3239")]
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct structSTIBookUpdate
    {
    }

    /// <summary>
    /// Passed through by its event; no code reads its fields.
    /// </summary>
    [Guid("2A3074E4-282E-4D15-AE3B-5034AA47426D")]
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct structSTIPositionUpdate
    {
    }

    /// <summary>
    /// Passed through by its event; no code reads its fields.
    /// </summary>
    [Guid("ACBECAAA-9F97-4ABC-9156-0612A3C2F32B")]
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct structSTIAcctUpdate
    {
    }

    /// <summary>
    /// Passed through by its event; no code reads its fields.
    /// </summary>
    [Guid("96638F54-2886-4B73-A5CE-15DFD696D97A")]
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct structSTILink
    {
    }

    /// <summary>
    /// Passed through by its event; no code reads its fields.
    /// </summary>
    [Guid("F2F668BA-5050-47F6-9D78-1860A3B32619")]
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct structSTIDrop
    {
    }

    /// <summary>
    /// Passed through by its event; no code reads its fields.
    /// </summary>
    [Guid("99B452A4-0937-4E40-BFF7-6DFF85B1D6E7")]
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct structSTIQuoteRqst
    {
    }

    /// <summary>
    /// Passed through by its event; no code reads its fields.
    /// </summary>
    [Guid("700D7E96-FEA8-4C0D-B454-2A3E4D7E462F")]
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct structSTIGreeksUpdate
    {
    }

    /// <summary>
    /// Passed through by its event; no code reads its fields.
    /// </summary>
    [Guid("EACF5DE1-FF3C-4287-9FA0-F3395927E87D")]
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct structSTINewsUpdate
    {
    }
}

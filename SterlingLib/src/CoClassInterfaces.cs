namespace SterlingLib
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Quote registration: the terminal sends the quotes of each registered symbol.
    /// </summary>
    [ComImport, Guid("700D7E96-FEA8-4C0D-B454-2A3E4D7E462F"), TypeLibType((short)4160)]
    public interface ISTIQuote
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void RegisterQuote([In, MarshalAs(UnmanagedType.BStr)] string bstrSymbol, [In, MarshalAs(UnmanagedType.BStr)] string bstrExch);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        void DeRegisterQuote([In, MarshalAs(UnmanagedType.BStr)] string bstrSymbol, [In, MarshalAs(UnmanagedType.BStr)] string bstrExch);

        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        void DeRegisterAllQuotes();
    }

    /// <summary>
    /// Maintenance of working orders.
    /// </summary>
    [ComImport, Guid("EACF5DE1-FF3C-4287-9FA0-F3395927E87D"), TypeLibType((short)4160)]
    public interface ISTIOrderMaint
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        int CancelOrder([In, MarshalAs(UnmanagedType.BStr)] string bstrAccount, [In] int nOrderRecordId, [In, MarshalAs(UnmanagedType.BStr)] string bstrClOrderId, [In, MarshalAs(UnmanagedType.BStr)] string bstrNewClOrderId);
    }

    /// <summary>
    /// The terminal's quote object; its events come through _ISTIQuoteEvents_Event.
    /// </summary>
    [ComImport, Guid("700D7E96-FEA8-4C0D-B454-2A3E4D7E462F"), CoClass(typeof(STIQuoteClass))]
    public interface STIQuote : ISTIQuote, _ISTIQuoteEvents_Event
    {
    }

    /// <summary>
    /// The terminal's order and trade events.
    /// </summary>
    [ComImport, Guid("18A8B57B-D223-4796-9948-E2426ED7C9E7"), CoClass(typeof(STIEventsClass))]
    public interface STIEvents : ISTIEvents, _ISTIEventsEvents_Event
    {
    }

    /// <summary>
    /// One order to submit or replace.
    /// </summary>
    [ComImport, Guid("D83313CB-A1B7-4130-B161-824507ECBC83"), CoClass(typeof(STIOrderClass))]
    public interface STIOrder : ISTIOrder
    {
    }

    [ComImport, Guid("EACF5DE1-FF3C-4287-9FA0-F3395927E87D"), CoClass(typeof(STIOrderMaintClass))]
    public interface STIOrderMaint : ISTIOrderMaint
    {
    }

    /// <summary>
    /// The terminal application itself.
    /// </summary>
    [ComImport, Guid("4C21CF91-E578-460A-9AA5-F95A24D7B69A"), CoClass(typeof(STIAppClass))]
    public interface STIApp : ISTIApp
    {
    }
}

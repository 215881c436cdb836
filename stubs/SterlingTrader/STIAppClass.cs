// Stand-in for the Sterling Trader terminal's STIApp coclass: the terminal application itself.
namespace SterlingLib
{
    using System;

    /// <summary>
    /// The stand-in's API is on unless SterlingTerminal.ApiEnabled is turned off.
    /// </summary>
    public class STIAppClass : STIApp
    {
        public Boolean IsApiEnabled()
        {
            return SterlingTerminal.ApiEnabled;
        }

        public void SwitchLinkGroupSymbol(Int32 nLinkGroup, String bstrSym, String bstrExch)
        {
            throw new NotSupportedException();
        }

        public String GetTraderName()
        {
            throw new NotSupportedException();
        }

        public Int32 GetDestinationList(ref Array arrayDests)
        {
            throw new NotSupportedException();
        }

        public void SetModeXML(Boolean bXML)
        {
            throw new NotSupportedException();
        }

        public String GetServerTime()
        {
            throw new NotSupportedException();
        }
    }
}

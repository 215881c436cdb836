/*
 * Builds a fixed set of test stocks into a dictionary supplied by the caller and serves canned
 * strategy setups from it for four strategy interfaces. The constructor keeps that dictionary and
 * fills it at once through LoadStocks, which passes each symbol to AddStock; every security gets
 * the same descriptive fields and three exchange listings. Stocks hands back the same dictionary,
 * so what is added here is visible to whoever passed it in. Each TryLoadStrategy method looks up
 * fixed symbols and registers them with the given manager, skipping any that are absent, while
 * every save method does nothing and reports success.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Belrarix.Objects.Finance.Assets;
using Belrarix.Objects.Finance.Assets.Stock;
using Belrarix.Objects.Finance.Exchanges;
using Belrarix.Objects.Finance.Markets;
using Belrarix.Objects.Finance.Currencies;
using Belrarix.Objects.Finance.Phases;
using Belrarix.Structure.Finance.Strategies.SpikeArb;
using Belrarix.Structure.Finance.Strategies.Terrapin;
using Belrarix.Structure.Finance.Strategies.Dastan;
using Belrarix.Structure.Finance.Strategies.Moss;

namespace Belrarix.Data.Finance
{
    /// <summary>
    /// Every load and save member here returns true, so a caller can't tell from the result whether
    /// any stock was actually registered.
    /// </summary>
    public class BatsReplayTestData : ISpikeArbData, ITerrapinData, IMossData, IDastanData
    {
        /// <summary>
        /// Holds the caller's dictionary itself, not a copy, so any other holder of the same
        /// instance can add, replace or remove entries that the load methods later look up.
        /// </summary>
        private ConcurrentDictionary<string, StockSecurity> _stocks;

        public BatsReplayTestData(ConcurrentDictionary<string, StockSecurity> stocks)
        {
            // Must be assigned before LoadStocks runs, because AddStock writes through this field;
            // a null argument makes the first AddStock call throw NullReferenceException and
            // construction fails.
            _stocks = stocks;
            // Filling happens inside the constructor, so every listed symbol is present before any
            // load method can run, unless the dictionary is changed from outside afterwards.
            LoadStocks();
        }

        /// <summary>
        /// Typed as IDictionary but backed by the same ConcurrentDictionary, so writes made through
        /// this property change the data the load methods read.
        /// </summary>
        public IDictionary<string, StockSecurity> Stocks
        {
            get { return _stocks; }
        }

        public string FeedName
        {
            get { return "BatsReplayTestData"; }
        }

        /// <summary>
        /// Registers up to five stocks with the same settings apart from the first argument; a
        /// symbol that is not found is skipped without error.
        /// </summary>
        public bool TryLoadStrategySpikeArb(SpikeArbManagement spikeArb)
        {
            // Reused for every lookup; TryGetValue overwrites it each time and it is read only
            // inside the branch where that lookup succeeded, so an earlier stock can't carry over
            // into a later call.
            StockSecurity security = null;

            if (_stocks.TryGetValue("LLOYl", out security))
            {
                // After the index, the security and three true flags, the remaining sixteen
                // arguments are one four-value group repeated four times: false, 10000, a count
                // rising 1, 2, 3, 4, and a decimal of 0.1, 0.2, 0.4 and 0.5 in turn.
                spikeArb.AddOrUpdate(0, security, true, true, true, false, 10000, 1, 0.1M, false, 10000, 2, 0.2M, false, 10000, 3, 0.4M, false, 10000, 4, 0.5M);
            }

            if (_stocks.TryGetValue("BARCl", out security))
            {
                // BARCl, VODl, CPWl and HSBAl all pass 1 as the first argument, while LLOYl passes
                // 0. AddOrUpdate keys its entries on the stock's symbol, not on that argument, so
                // each stock still gets its own entry.
                spikeArb.AddOrUpdate(1, security, true, true, true, false, 10000, 1, 0.1M, false, 10000, 2, 0.2M, false, 10000, 3, 0.4M, false, 10000, 4, 0.5M);
            }

            if (_stocks.TryGetValue("VODl", out security))
            {
                // VODl is also the stock the Moss loader uses, so after both loads it is
                // registered with two managers.
                spikeArb.AddOrUpdate(1, security, true, true, true, false, 10000, 1, 0.1M, false, 10000, 2, 0.2M, false, 10000, 3, 0.4M, false, 10000, 4, 0.5M);
            }

            if (_stocks.TryGetValue("CPWl", out security))
            {
                spikeArb.AddOrUpdate(1, security, true, true, true, false, 10000, 1, 0.1M, false, 10000, 2, 0.2M, false, 10000, 3, 0.4M, false, 10000, 4, 0.5M);
            }

            if (_stocks.TryGetValue("HSBAl", out security))
            {
                spikeArb.AddOrUpdate(1, security, true, true, true, false, 10000, 1, 0.1M, false, 10000, 2, 0.2M, false, 10000, 3, 0.4M, false, 10000, 4, 0.5M);
            }

            // Returned unconditionally: an empty dictionary gives the same result as finding all
            // five symbols.
            return true;
        }

        /// <summary>
        /// Persists nothing and does not read the manager; success is always reported.
        /// </summary>
        public bool TrySaveStrategySpikeArb(SpikeArbManagement spikeArb)
        {
            return true;
        }

        /// <summary>
        /// Registers only ISYSl and then enables it through the object that AddOrUpdate returns.
        /// </summary>
        public bool TryLoadStrategyTerrapin(TerrapinManagement manager)
        {
            StockSecurity stock = null;

            if (_stocks.TryGetValue("ISYSl", out stock))
            {
                // A new Guid is generated on every call, so repeated loads never hand the manager
                // the same id; the member string and numbers are passed through as written.
                TerrapinStock terrapinStock = manager.AddOrUpdate(Guid.NewGuid(), stock, "LQD014", 1000, 2, 2, 2, 2);
                // The flag is set on the returned object after registration, so the stock set up
                // here is enabled once loading finishes.
                terrapinStock.IsEnabled = true;
            }

            return true;
        }

        public bool TrySaveStrategyTerrapin(TerrapinManagement manager)
        {
            return true;
        }

        /// <summary>
        /// The username is never read, so every user gets the same VODl setup.
        /// </summary>
        public bool TryLoadStrategyMoss(string username, MossManagement manager)
        {
            StockSecurity stock = null;

            if (_stocks.TryGetValue("VODl", out stock))
            {
                // The return value is discarded and, unlike the Terrapin and Dastan loaders, no
                // enabled flag is set; the values after 1000 are 70, 30, 5, 14 and 1.5, passed as
                // written.
                manager.AddOrUpdate
                    (
                    Guid.NewGuid(),
                    stock,
                    "LQA001",
                    1000,
                    70,
                    30,
                    5,
                    14,
                    1.5
                    );
            }

            return true;
        }

        /// <summary>
        /// Ignores both the username and the manager and reports success.
        /// </summary>
        public bool TrySaveStrategyMoss(string username, MossManagement manager)
        {
            return true;
        }

        /// <summary>
        /// Same symbol, member string and numbers as the Terrapin loader but against the Dastan
        /// manager, so ISYSl ends up registered in both, each time under its own fresh Guid.
        /// </summary>
        public bool TryLoadStrategyDastan(DastanManagement manager)
        {
            StockSecurity stock = null;

            if (_stocks.TryGetValue("ISYSl", out stock))
            {
                DastanStock dastanStock = manager.AddOrUpdate(Guid.NewGuid(), stock, "LQD014", 1000, 2, 2, 2, 2);
                dastanStock.IsEnabled = true;
            }

            return true;
        }

        public bool TrySaveStrategyDastan(DastanManagement manager)
        {
            return true;
        }

        /// <summary>
        /// Inserts a fully built security for a new symbol, or offers the three listings to the
        /// security already stored under it. ConcurrentDictionary can run these delegates more than
        /// once when threads write the same key at the same moment; in this class they are called
        /// only from the constructor.
        /// </summary>
        private void AddStock(string symbol)
        {
            _stocks.AddOrUpdate(symbol, key =>
            {
                // Every security built here gets the same market, currency, index, classification
                // strings and ISIN; only the symbol passed to the constructor differs between
                // them.
                StockSecurity security = new StockSecurity(key, MarketMIC.E)
                {
                    Currency = Currency.GBP,
                    Index = "FTSE100",
                    Sector = "SectorB",
                    IndustryGroup = "IndustryB",
                    Industry = "IndustryGroupB1",
                    ISIN = "GB0000000000",
                    Phase = Phase.NORMAL
                };

                // Each listing is built with the exchange it is keyed under, CHIX, BATE and TRAD.
                // The last argument is 3, 1 and 2 respectively.
                security.Listings.TryAdd(ExchangeMIC.CHIX, new StockListing(security, ExchangeMIC.CHIX, TickStatic.Default(), 3));
                security.Listings.TryAdd(ExchangeMIC.BATE, new StockListing(security, ExchangeMIC.BATE, TickStatic.Default(), 1));
                security.Listings.TryAdd(ExchangeMIC.TRAD, new StockListing(security, ExchangeMIC.TRAD, TickStatic.Default(), 2));

                // Returned only after the three TryAdd calls, so the security already carries its
                // listings when it becomes visible in the dictionary.
                return security;
            }, (key, security) =>
            {
                // Update path for a symbol already in the caller's dictionary: the stored object
                // is kept and offered the same three listings, so a security the caller put in
                // beforehand also gets CHIX, BATE and TRAD entries.
                security.Listings.TryAdd(ExchangeMIC.CHIX, new StockListing(security, ExchangeMIC.CHIX, TickStatic.Default(), 3));
                security.Listings.TryAdd(ExchangeMIC.BATE, new StockListing(security, ExchangeMIC.BATE, TickStatic.Default(), 1));
                security.Listings.TryAdd(ExchangeMIC.TRAD, new StockListing(security, ExchangeMIC.TRAD, TickStatic.Default(), 2));
                // Returning the same object stores it back as is, so references to it held
                // elsewhere still point at the stored security.
                return security;
            });
        }

        private void LoadStocks()
        {
            // Makes 362 AddStock calls; each call touches only its own key, so their order does
            // not change the result. Every symbol the load methods look up is in this list.
            AddStock("3INl");
            AddStock("AALl");
            AddStock("ABFl");
            AddStock("ABGl");
            AddStock("ADMl");
            AddStock("ADNl");
            AddStock("AFRl");
            AddStock("AGKl");
            AddStock("AGSl");
            AddStock("AHTl");
            AddStock("AMECl");
            AddStock("AMLl");
            AddStock("ANTOl");
            AddStock("AQPl");
            AddStock("ARIl");
            AddStock("ARMl");
            AddStock("ASHMl");
            AddStock("ASLl");
            AddStock("ATKl");
            AddStock("ATSTl");
            AddStock("AUl");
            AddStock("AVEl");
            AddStock("AVl");
            AddStock("AVVl");
            AddStock("AZNl");
            AddStock("BABl");
            AddStock("BABSl");
            AddStock("BAGl");
            AddStock("BAl");
            // BARCl is one of the five symbols the SpikeArb loader looks up; taking any of them
            // out of this list makes that loader skip the stock while still returning true.
            AddStock("BARCl");
            AddStock("BATSl");
            AddStock("BAYl");
            AddStock("BBAl");
            AddStock("BBAYl");
            AddStock("BBYl");
            AddStock("BDEVl");
            AddStock("BEZl");
            AddStock("BGCl");
            AddStock("BGl");
            AddStock("BHGGl");
            AddStock("BHGUl");
            AddStock("BHMEl");
            AddStock("BHMGl");
            AddStock("BHMUl");
            AddStock("BKGl");
            AddStock("BLNDl");
            AddStock("BLTl");
            AddStock("BNKRl");
            AddStock("BNZLl");
            AddStock("BOKl");
            AddStock("BOYl");
            AddStock("BPl");
            AddStock("BRBYl");
            AddStock("BREl");
            AddStock("BRWMl");
            AddStock("BSETl");
            AddStock("BSYl");
            AddStock("BTEMl");
            AddStock("BTl");
            AddStock("BTSMl");
            AddStock("BVICl");
            AddStock("BVSl");
            AddStock("BWNGl");
            AddStock("BWYl");
            AddStock("BYGl");
            AddStock("CAPCl");
            AddStock("CBGl");
            AddStock("CCCl");
            AddStock("CCLl");
            AddStock("CEYl");
            AddStock("CGLl");
            AddStock("CHGl");
            AddStock("CHTRl");
            AddStock("CKSNl");
            AddStock("CLDNl");
            AddStock("CLLNl");
            AddStock("CNAl");
            AddStock("CNEl");
            AddStock("COBl");
            AddStock("COLTl");
            AddStock("CPGl");
            AddStock("CPIl");
            AddStock("CPPl");
            AddStock("CPRl");
            AddStock("CPWl");
            AddStock("CRDAl");
            AddStock("CSCGl");
            AddStock("CSRl");
            AddStock("CTYl");
            AddStock("CWCl");
            AddStock("CWKl");
            AddStock("CWl");
            AddStock("CWWl");
            AddStock("DABl");
            AddStock("DCGl");
            AddStock("DDTl");
            AddStock("DEBl");
            AddStock("DGEl");
            AddStock("DJANl");
            AddStock("DLARl");
            AddStock("DLNl");
            AddStock("DMGTl");
            AddStock("DNLMl");
            AddStock("DNOl");
            AddStock("DNXl");
            AddStock("DOMl");
            AddStock("DRXl");
            AddStock("DTYl");
            AddStock("DVOl");
            AddStock("DVSGl");
            AddStock("DXNSl");
            AddStock("ECMl");
            AddStock("EDINl");
            AddStock("EFMl");
            AddStock("ELMl");
            AddStock("ELTAl");
            AddStock("EMGl");
            AddStock("ENQl");
            AddStock("ENRCl");
            AddStock("ERMl");
            AddStock("ESSRl");
            AddStock("ETIl");
            AddStock("EXPNl");
            AddStock("EZJl");
            AddStock("FCPTl");
            AddStock("FCPXl");
            AddStock("FCSSl");
            AddStock("FDSAl");
            AddStock("FENRl");
            AddStock("FEVl");
            AddStock("FGPl");
            AddStock("FLTRl");
            AddStock("FPl");
            AddStock("FPTl");
            AddStock("FRCLl");
            AddStock("FRESl");
            AddStock("FSVl");
            AddStock("FXPOl");
            AddStock("GFSl");
            AddStock("GKNl");
            AddStock("GNKl");
            AddStock("GNSl");
            AddStock("GOGl");
            AddStock("GPORl");
            AddStock("GRGl");
            AddStock("GRIl");
            AddStock("GRTl");
            AddStock("GSKl");
            AddStock("GSSl");
            AddStock("HASl");
            AddStock("HFDl");
            AddStock("HGGl");
            AddStock("HICLl");
            AddStock("HIKl");
            AddStock("HLCLl");
            AddStock("HLl");
            AddStock("HLMAl");
            AddStock("HMSOl");
            AddStock("HOCl");
            AddStock("HOILl");
            AddStock("HOMEl");
            AddStock("HSBAl");
            AddStock("HSNl");
            AddStock("HSVl");
            AddStock("HSXl");
            AddStock("HTGl");
            AddStock("HWDNl");
            AddStock("IAPl");
            AddStock("ICPl");
            AddStock("IEMl");
            AddStock("IGGl");
            AddStock("IHGl");
            AddStock("IIIl");
            AddStock("IMGl");
            AddStock("IMIl");
            AddStock("IMTl");
            AddStock("INCHl");
            AddStock("INFl");
            AddStock("INPPl");
            AddStock("INVPl");
            AddStock("IPFl");
            AddStock("IPRl");
            AddStock("ISATl");
            // ISYSl is the stock both the Terrapin and Dastan loaders register.
            AddStock("ISYSl");
            AddStock("ITEl");
            AddStock("ITRKl");
            AddStock("ITVl");
            AddStock("JAIl");
            AddStock("JAMl");
            AddStock("JDl");
            AddStock("JDWl");
            AddStock("JESCl");
            AddStock("JIIl");
            AddStock("JKXl");
            AddStock("JLTl");
            AddStock("JMATl");
            AddStock("JMGl");
            AddStock("JUPl");
            AddStock("KAZl");
            AddStock("KESAl");
            AddStock("KGFl");
            AddStock("KIEl");
            AddStock("KLRl");
            AddStock("KMRl");
            AddStock("LADl");
            AddStock("LAMl");
            AddStock("LANDl");
            AddStock("LGENl");
            AddStock("LLOYl");
            AddStock("LMIl");
            AddStock("LOGl");
            AddStock("LRDl");
            AddStock("LREl");
            AddStock("LSEl");
            AddStock("LWDBl");
            AddStock("MABl");
            AddStock("MARSl");
            AddStock("MCBl");
            AddStock("MCROl");
            AddStock("MGCRl");
            AddStock("MGGTl");
            AddStock("MKSl");
            AddStock("MLCl");
            AddStock("MNDIl");
            AddStock("MNKSl");
            AddStock("MONYl");
            AddStock("MPIl");
            AddStock("MRCHl");
            AddStock("MRCl");
            AddStock("MROl");
            AddStock("MRSl");
            AddStock("MRWl");
            AddStock("MSYl");
            AddStock("MTCl");
            AddStock("MTOl");
            AddStock("MUTl");
            AddStock("MYIl");
            AddStock("NEXl");
            AddStock("NGl");
            AddStock("NWGl");
            AddStock("NXTl");
            AddStock("OCDOl");
            AddStock("OMLl");
            AddStock("PAGl");
            AddStock("PCTl");
            AddStock("PFCl");
            AddStock("PFDl");
            AddStock("PFGl");
            AddStock("PFLl");
            AddStock("PHNXl");
            AddStock("PICl");
            AddStock("PLIl");
            AddStock("PMOl");
            AddStock("PNNl");
            AddStock("POGl");
            AddStock("PRTYl");
            AddStock("PRUl");
            AddStock("PSNl");
            AddStock("PSONl");
            AddStock("PUBl");
            AddStock("PZCl");
            AddStock("QQl");
            AddStock("RATl");
            AddStock("RBl");
            AddStock("RBSl");
            AddStock("RCPl");
            AddStock("RDSAl");
            AddStock("RDSBl");
            AddStock("RDWl");
            AddStock("RELl");
            AddStock("REXl");
            AddStock("RGUl");
            AddStock("RIOl");
            AddStock("RMVl");
            AddStock("RNKl");
            AddStock("RORl");
            AddStock("RPSl");
            AddStock("RRl");
            AddStock("RRSl");
            AddStock("RSAl");
            AddStock("RSLl");
            AddStock("RSWl");
            AddStock("RTNl");
            AddStock("RTOl");
            AddStock("RWDl");
            AddStock("SABl");
            AddStock("SBRYl");
            AddStock("SCINl");
            AddStock("SDLl");
            AddStock("SDRCl");
            AddStock("SDRl");
            AddStock("SGCl");
            AddStock("SGEl");
            AddStock("SGPl");
            AddStock("SGROl");
            AddStock("SHBl");
            AddStock("SHIl");
            AddStock("SHPl");
            AddStock("SIAl");
            AddStock("SKSl");
            AddStock("SLl");
            AddStock("SMDRl");
            AddStock("SMDSl");
            AddStock("SMINl");
            AddStock("SMPl");
            AddStock("SMTl");
            AddStock("SMWHl");
            AddStock("SNl");
            AddStock("SNRl");
            AddStock("SPDl");
            AddStock("SPTl");
            AddStock("SPXl");
            AddStock("SRPl");
            AddStock("SSEl");
            AddStock("SSLl");
            AddStock("STANl");
            AddStock("STHRl");
            AddStock("STJl");
            AddStock("STOBl");
            AddStock("SVIl");
            AddStock("SVSl");
            AddStock("SVTl");
            AddStock("SXSl");
            AddStock("SYRl");
            AddStock("TALKl");
            AddStock("TALVl");
            AddStock("TATEl");
            AddStock("TCGl");
            AddStock("TCYl");
            AddStock("TEMl");
            AddStock("TLPRl");
            AddStock("TLWl");
            AddStock("TMPLl");
            AddStock("TOMKl");
            AddStock("TPKl");
            AddStock("TRYl");
            AddStock("TRYSl");
            AddStock("TSCOl");
            AddStock("TTl");
            AddStock("TWl");
            AddStock("UBMl");
            AddStock("UKCMl");
            AddStock("ULEl");
            AddStock("ULVRl");
            AddStock("UTGl");
            AddStock("UUl");
            AddStock("VCTl");
            AddStock("VEDl");
            // VODl is read by both the SpikeArb and the Moss loaders.
            AddStock("VODl");
            AddStock("VTGl");
            AddStock("WEIRl");
            AddStock("WGl");
            AddStock("WMHl");
            AddStock("WOSl");
            AddStock("WPPl");
            AddStock("WSMl");
            AddStock("WTANl");
            AddStock("WTBl");
            AddStock("XCHl");
            AddStock("XTAl");
            AddStock("YELLl");
            AddStock("YULCl");
        }
    }
}

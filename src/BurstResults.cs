using NationalInstruments.SourceModel;
using NationalInstruments.SourceModel.Persistence;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Xml.Linq;

namespace NationalInstruments.PatternBasedDigital.Model
{
    public class BurstResults : Content
    {
        //This is the Top element of the BurstResults.xml, which is a container to hold 
        //the results of the bursts that occurred within a test session. 
        //Child elements of interest:
        //BurstResult:   holds data collected after each individual burst

        // Note that BurstResults is setup as a SourceModel.Element, which means that it is a part of the "Document"
        // For XML purposes, it is important to get the namespace url properly

        //This is the namespace of the pbd schema.
        public const string NamespaceName = "http://www.ni.com/PatternBasedDigital";
        private Boolean _isIndirectBurst;

        private const string ElementName = "BurstResults";

        // Global XML element name
        public override XName XmlElementName
        {
            get { return XName.Get(ElementName, NamespaceName); }
        }

        // This ensures that the BurstResults element is not written to XML, but its children are (if the element is referenced in the model)
        public override bool DoNotGenerateThisElement(ElementGenerationOptions options)
        {
            return true;
        }

        // Needed so parser can construct this element
        [XmlParserFactoryMethod(ElementName, NamespaceName)]
        public static BurstResults Create(IElementCreateInfo elementCreateInfo)
        {
            var burstResults = (elementCreateInfo.Host == null) ?
                new BurstResults() : elementCreateInfo.Host.CreateInstance<BurstResults>();
            burstResults.Init(elementCreateInfo);
            return burstResults;
        }

        private readonly OwnerComponentCollection _components;
        private HashSet<int> _burstableSites = new HashSet<int>();
        private PatternInfo _patternInfoForInitiatingPattern = null;

        /// <summary>
        /// Default Constructor for BurstResults
        /// <para>Sets _components field to an Owner Component Collection to enable child elements to be used within this element</para>
        /// </summary>
        public BurstResults()
        {
            _components = new OwnerComponentCollection(this);
        }

        /// <summary>
        /// Overrides the base implementation to provide access to any of the element's children
        /// </summary>
        public override IEnumerable<Element> Components
        {
            get { return _components; }
        }

        public Int32 NumSites
        {
            // This counts stored results, which can differ from the number of sites reported as
            // burstable.
            get { return _components.Count; }
        }

        public Boolean HasResultsForSite(int site)
        {
            // This answers from the burstable-site set, not from the stored results, so it can be
            // true for a site whose position has no result.
            return _burstableSites.Contains(site);
        }

        public BurstResult GetPerSiteBurstResult(int site)
        {
            // The site number is used as a position in the collection, so it only finds that
            // site's result when the array given to UpdateWithNewHRAMResults held one BurstResult
            // per site, ordered from site 0. A site past the end throws rather than returning
            // null.
            return (BurstResult)(_components[site]);
        }

        public String GetInitiatingPatternName()
        {
            if (_patternInfoForInitiatingPattern == null)
            {
                // Before the first update there is no initiating pattern, so an empty name is
                // returned.
                return string.Empty;
            }
            return _patternInfoForInitiatingPattern.PatternName;
        }
        /// <summary>
        /// Determine if a particular pattern is the initiating pattern for this Burst
        /// </summary>
        public Boolean IsInitiatingPattern(PatternDefinition pattern)
        {
            return _patternInfoForInitiatingPattern != null && _patternInfoForInitiatingPattern.MatchesPattern(pattern);
        }

        public Boolean IsIndirectBurst
        {
            get { return _isIndirectBurst; }
        }

        /// <summary>
        /// Whenever the HRAM data is read back, this method will add/append burst data accordingly
        /// </summary>
        public void UpdateWithNewHRAMResults(PatternInfo patternInfoForInitiatingPattern, BurstResult[] burstResults, IEnumerable<int> burstableSites, bool isIndirectBurst)
        {
            _patternInfoForInitiatingPattern = patternInfoForInitiatingPattern;
            // A new set is built, so later changes to the caller's sequence have no effect here.
            // Duplicate sites collapse to one.
            _burstableSites = new HashSet<int>(burstableSites);
            _isIndirectBurst = isIndirectBurst;

            // Old results are dropped first, so each read-back replaces the whole set. Afterwards
            // NumSites equals burstResults.Length.
            _components.Clear();
            foreach (var result in burstResults)
                AddComponent(result);

            // Fire an event that the BurstResults were updated (so that corresponding graphs can update)
            TransactionRecruiter.EnlistPropertyChanged(this, "BurstResultsUpdated");
        }

        /// <summary>
        /// If one or more patterns needs to be updated, fire an event that the AdditionalPatternData was updated
        /// </summary>
        public void UpdateForNewlyLoadedPatternIfNeeded(PatternDefinition newlyLoadedPattern)
        {
            bool updatedTheBurstResults = false;
            foreach (var burstResult in Components.OfType<BurstResult>())
            {
                // There is no early exit: every result must get the chance to update, even after
                // one has already changed.
                if (burstResult.UpdateForNewlyLoadedPatternIfNeeded(newlyLoadedPattern))
                    updatedTheBurstResults = true;
            }
            // One event is raised however many results changed, and none if nothing changed.
            if (updatedTheBurstResults)
                TransactionRecruiter.EnlistPropertyChanged(this, "MergedAdditionalPatternData");
        }
    }
}

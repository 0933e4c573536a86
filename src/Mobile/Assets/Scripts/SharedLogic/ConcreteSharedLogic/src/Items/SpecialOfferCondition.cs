/*
 * Row from the SPECIALOFFERCOND page tying an offer id to one condition and its comparison values.
 */
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("SPECIALOFFERCOND")]
    public class SpecialOfferConditionConfig
    {
        public string OfferId;
        public string ConditionType;
        public string CompareId;
        public int CompareCounter;
        public string CompareType;
    }
}

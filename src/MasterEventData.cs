/*
 * Event list asset that also defines constant event ids for three endings.
 */
namespace Mivitec
{
    public class MasterEventData : DataList<MasterEventData, EventData>
    {
        public const string kEndingKlausId = "klaus_secret";
        public const string kEndingOscarId = "oscar_retire";
        public const string kEndingTariqId = "tariq_martyr";
    }
}

/*
 * Asset list of quest items, with no behavior beyond its base.
 */
namespace Mivitec
{
    public class MasterItemData : DataAssetList<MasterItemData, QuestItem>
    {
    }
}

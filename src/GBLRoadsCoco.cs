/// <summary>
/// The goblin lord's coco ball (GoblinRoadCtrl.FireCocoball): the red dragon's fire bomb, which
/// lands back in the lord's cocos pool. It derives from RedDragonsCoco so the area's
/// RedDragonsCocoArea finds owner here.
/// </summary>
public class GBLRoadsCoco : RedDragonsCoco
{
    protected override void Land()
    {
        owner.GetComponent<GoblinRoadCtrl>().cocos.Free(gameObject);
    }
}

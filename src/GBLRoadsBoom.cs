/// <summary>
/// The goblin lord's warned explosion (GoblinRoadCtrl.FireBooms): the same fade-in, burst and
/// return to its pool as the red dragon's, so it keeps that behaviour and prefab layout.
/// </summary>
public class GBLRoadsBoom : RedDragonBoomCtrl
{
}

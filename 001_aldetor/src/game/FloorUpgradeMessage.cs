/*
 * Event-bus message naming the tower and floor that just gained a level.
 */
namespace aldetor.game {
using aldetor.util;
public class FloorUpgradeMessage : EventBus.EventBusMessage
{
	public string towerId;
	public int floorId;
}
}

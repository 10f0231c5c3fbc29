/*
 * Event bus message naming the tower and floor that ConstructionFloorUI reports as claimed.
 */
using aldetor.balancing;
using static aldetor.util.EventBus;
namespace aldetor.game {

  public class FloorClaimMessage : EventBusMessage {

    public string towerId;
    public int floorId;
  }
}

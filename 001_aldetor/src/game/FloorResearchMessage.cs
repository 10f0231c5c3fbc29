/*
 * Event bus message naming the tower and floor that ConstructionFloorUI reports as researched.
 */
using aldetor.balancing;
using static aldetor.util.EventBus;
namespace aldetor.game {

  public class FloorResearchMessage : EventBusMessage {

    public string towerId;
    public int floorId;
  }
}

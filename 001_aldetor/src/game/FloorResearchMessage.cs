using aldetor.balancing;
using aldetor.util.EventBus;
namespace aldetor.game {

  public class FloorResearchMessage : EventBusMessage {

    public string towerId;
    public int floorId;
  }
}

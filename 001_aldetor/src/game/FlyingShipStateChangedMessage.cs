/*
 * Event-bus message carrying a ship's interface id and the state it just entered.
 */
using aldetor.game.ui;
using aldetor.util;

namespace aldetor.game
{
    public class FlyingShipStateChangedMessage : EventBus.EventBusMessage
    {
        public string shipId;
        public FlyingShipUI.State state;
    }
}

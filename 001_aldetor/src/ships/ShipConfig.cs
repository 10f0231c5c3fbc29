/*
 * Asset describing one ship type: a UUID id, the FlyingShipUI prefab to spawn, and its full,
 * small, outline and locked sprites, all exposed through read-only properties. DoSanityCheck
 * validates the attribute-marked fields through SanityCheckUtil.
 */
using aldetor.datatypes;
using aldetor.game.ui;
using aldetor.logging;
using aldetor.sanitycheck;
using aldetor.util;
using UnityEngine;

namespace aldetor.ships
{
    [CreateAssetMenu(menuName = "AldeTor/Ships/Ship Config")]
    public class ShipConfig : ScriptableObject, ISanityCheck {

        [SerializeField, UUID] private string id;
        [SerializeField, NotNull] FlyingShipUI ship;
        [SerializeField, PreviewSprite, NotNull] private Sprite image;
        [SerializeField, PreviewSprite] private Sprite smallImage;
        [SerializeField, PreviewSprite, NotNull] private Sprite outline;
        [SerializeField, PreviewSprite, NotNull] private Sprite lockedImage;

        public FlyingShipUI Prefab {
            get { return ship; }
        }

        public Sprite Image
        {
            get { return image;  }
        }
        public Sprite SmallImage
        {
            get {
                // smallImage is not marked NotNull, so the full image stands in when it is unset.
                if(smallImage != null)
                {
                    return smallImage;
                }
                return image;
            }
        }
        public Sprite Outline {
            get { return outline; }
        }
        public Sprite LockedImage
        {
            get { return lockedImage;  }
        }

        public bool DoSanityCheck(ISanityCheckLogger _log)
        {
            return SanityCheckUtil.checkAttributes(this, _log);
        }
    }
}

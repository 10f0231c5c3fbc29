/*
 * Shows the remaining time of one boost type on the current tower, polling the transaction
 * database every frame. When the boost is absent or no longer active, or when there is no tower
 * context, the not-active element is shown and the timer is hidden.
 */
using UnityEngine;
using aldetor.datatypes;
using aldetor.transactions.db;
using UnityEngine.UI;
using aldetor.util;
using aldetor.game;

namespace aldetor.ui {
    public class TowerBoostUI : MonoBehaviour {

        [SerializeField] private TowersTowerBoosts.TowerBoostType Type;
        [SerializeField] [NotNull] private GameObject NotAtiveUI;
        [SerializeField] [NotNull] private Text Timer;
	

        private void Start() {
		
        }
	
        private void Update() {

            System.DateTime now = System.DateTime.UtcNow;
            TowersTowerBoosts.TowerBoostEntry boost = null;
            if (TowerContext.Instance != null) {
                string towerId = TowerContext.Instance.CurrentTower.Id;
                boost = TransactionDBManager.Instance.Towers.GetTower(towerId).Boosts.GetBoost(Type);
                if (boost != null && !boost.IsActive(now)){
                    boost = null;
                }
            }

            if (boost==null) {
                NotAtiveUI.SetActive(true);
                Timer.gameObject.SetActive(false);
            } else {
                // Remaining time is EndTime minus the UTC time taken at the start of this update.
                System.TimeSpan diff = boost.EndTime.Subtract(now);

                NotAtiveUI.SetActive(false);
                Timer.text = NumberFormatUtil.TimespanToShortFormatedString(diff);
                Timer.gameObject.SetActive(true);
            }
        }
    }
}

/*
 * Adds up one perk type over the crew members assigned to one ship on a tower floor. A member
 * without that perk adds 0, and a ship with no crew gives 0.
 */
namespace aldetor.crewmember {
	using System.Collections.Generic;
	using aldetor.transactions.db;

	public static class CrewMemberBoostHelper {

		public static float GetBoostPerShip(CrewMemberPerkTypes _type, string _towerId, int _floorId, int _shipIdx) {
			TowersTower tower = TransactionDBManager.Instance.Towers.GetTower(_towerId);
			List<string> crewIds = tower.GetFloor(_floorId).GetAssignedCrewMembers(_shipIdx);

			float boost = 0f;
			for (int i = 0; i < crewIds.Count; i++) {
				boost += tower.Crew.GetById(crewIds[i]).GetPerkValue(_type);
			}
			return boost;
		}
	}

}

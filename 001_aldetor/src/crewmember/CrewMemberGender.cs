/*
 * Two gender values for crew members; Male is the default value.
 */
namespace aldetor.crewmember {

	public enum CrewMemberGender {
		Male,
		Female
	};

}

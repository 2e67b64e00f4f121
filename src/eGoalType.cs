/*
 * Goal kinds stored in Goal.m_type: patrolling and attacking.
 */
namespace GalraTix
{
	public enum eGoalType
	{
		PATROL,
		ATTACK,
	}
}

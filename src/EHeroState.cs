/// <summary>
/// What the hero is doing. IDLE comes first, so that a new hero stands idle.
/// </summary>
public enum EHeroState
{
    IDLE,
    IDLE_BUILD,
    MOVE,
    JUMP,
    ATTACK,
}

/// <summary>
/// Door of this game; activation opens or closes it.
/// </summary>
public class CEGate : REActor
{
}

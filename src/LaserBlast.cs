/// <summary>
/// Turret shot that homes in on its Target and is removed when it arrives.
/// </summary>
public class LaserBlast : MoveToTarget
{
}

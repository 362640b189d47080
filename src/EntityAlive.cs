/// <summary>
/// An entity with health: dead when its health reaches 0.
/// </summary>
public class EntityAlive : Entity
{
    public int Health = 100;
    public bool IsCrouching;

    public bool IsDead()
    {
        return Health <= 0;
    }
}

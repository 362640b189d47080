/// <summary>
/// An entity with health: dead when its health reaches 0. It carries an inventory.
/// </summary>
public class EntityAlive : Entity
{
    public int Health = 100;
    public bool IsCrouching;
    public Inventory inventory = new Inventory();

    public bool IsDead()
    {
        return Health <= 0;
    }

    /// <summary>
    /// Puts the models of worn equipment onto the bones of the entity's model. The models are the
    /// renderer's, so there is nothing to place here.
    /// </summary>
    public void AssignEquipmentTransforms()
    {
    }
}

using UnityEngine;

/// <summary>
/// The model of a player entity: the model under the entity's model parent, its view (first or
/// third person), its visibility and its avatar controller.
/// </summary>
public class EModelPlayer : MonoBehaviour
{
    public Entity entity;
    public Transform modelTransformParent;
    public string modelName;
    public float ragdollChance;
    public bool bHasRagdoll;

    protected bool visible = true;
    private bool isFPV;
    private AvatarController controller;
    private IKController ikController;

    public bool IsFPV
    {
        get { return this.isFPV; }
    }

    public AvatarController avatarController
    {
        get { return this.controller; }
        set { this.controller = value; }
    }

    public virtual void Init(World _world, Entity _entity)
    {
        this.entity = _entity;
    }

    protected virtual void createModel(World _world, EntityClass _ec)
    {
    }

    public virtual void SetVisible(bool _bVisible)
    {
        this.visible = _bVisible;
    }

    protected virtual void Update()
    {
    }

    public virtual Transform GetHitTransform(DamageSource _damageSource)
    {
        return null;
    }

    protected virtual void restoreTPose(PhysicsBodyInstance _physicsBody)
    {
    }

    public void SwitchModelAndView(bool _bFPV, bool _bMale)
    {
        this.isFPV = _bFPV;
    }

    /// <summary>
    /// The model under the model parent, by its name; null while there is none.
    /// </summary>
    public Transform GetModelTransform()
    {
        if (this.modelTransformParent == null || this.modelName == null)
            return null;
        return this.modelTransformParent.Find(this.modelName);
    }

    /// <summary>
    /// The entity's avatar controller, added to it where it has none.
    /// </summary>
    protected void createAvatarController(EntityClass _ec)
    {
        this.controller = this.entity.GetComponent<AvatarController>();
        if (this.controller == null)
            this.controller = this.entity.gameObject.AddComponent<AvatarCharacterController>();
    }

    public IKController AddIKController()
    {
        Transform model = this.GetModelTransform();
        if (this.ikController == null && model != null)
            this.ikController = model.gameObject.AddComponent<IKController>();
        return this.ikController;
    }

    public void RemoveIKController()
    {
        if (this.ikController != null)
            Object.Destroy(this.ikController);
        this.ikController = null;
    }
}

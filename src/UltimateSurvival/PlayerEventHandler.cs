using UnityEngine;

namespace UltimateSurvival
{
    /// <summary>
    /// The player's event hub: what the player does (activities), what is selected or held (values) and the
    /// one-off actions the input asks for (attempts). Input, movement, tools and GUI talk only through it.
    /// </summary>
    public class PlayerEventHandler : EntityEventHandler
    {
        // Vitals
        public Value<float> Stamina = new Value<float>(100f);
        public Value<float> Hunger = new Value<float>(100f);
        public Value<float> Thirst = new Value<float>(100f);
        public Value<float> Drunk = new Value<float>(0f);

        // Movement
        public Value<Vector3> Velocity = new Value<Vector3>(Vector3.zero);
        public Value<bool> IsGrounded = new Value<bool>(true);
        public Value<float> Forcefulness = new Value<float>(1f);
        public Activity Walk = new Activity();
        public Activity Run = new Activity();
        public Activity Crouch = new Activity();
        public Activity Jump = new Activity();
        public Activity Fly = new Activity();
        public Activity Sit = new Activity();
        public Activity SitIdle = new Activity();
        public Activity Lie = new Activity();
        public Activity DoorOpen = new Activity();

        // Input
        public Value<Vector3> MovementInput = new Value<Vector3>(Vector3.zero);
        public Value<Vector2> LookInput = new Value<Vector2>(Vector2.zero);
        public Value<float> ScrollValue = new Value<float>(0f);
        public Value<bool> ViewLocked = new Value<bool>(false);
        public Value<bool> InteractContinuously = new Value<bool>(false);

        // Interaction
        public Value<RaycastData> RaycastData = new Value<RaycastData>(null);
        public Value<bool> IsCloseToAnObject = new Value<bool>(false);
        public Value<IPickable> SelectedPickable = new Value<IPickable>(null);
        public Value<DragableObject> SelectedDragableObject = new Value<DragableObject>(null);
        public Activity DragObject = new Activity();
        public Activity DragObjectAnimation = new Activity();
        public Attempt InteractOnce = new Attempt();
        public Attempt InteractOnceEnd = new Attempt();
        public Attempt WorkbenchInteract = new Attempt();
        public Attempt WorkbenchInteractOnceEnd = new Attempt();
        public Attempt ExamineOnce = new Attempt();

        // Items and tools
        public Value<SavableItem> EquippedItem = new Value<SavableItem>(null);
        /// <summary>Asks to equip an item (null puts the held one away); the bool asks for it at once.</summary>
        public Attempt<SavableItem, bool> ChangeEquippedItem = new Attempt<SavableItem, bool>();
        public Attempt AttackOnce = new Attempt();
        public Attempt AttackContinuously = new Attempt();

        // Building
        public Value<Building.BuildingPiece> SelectedBuildable = new Value<Building.BuildingPiece>(null);
        public Activity SelectBuildable = new Activity();
        public Value<bool> CanShowObjectPreview = new Value<bool>(false);
        public Attempt PlaceObject = new Attempt();
        public Attempt<float> RotateObject = new Attempt<float>();
        public Attempt<float> ChangeHeightObject = new Attempt<float>();
    }
}

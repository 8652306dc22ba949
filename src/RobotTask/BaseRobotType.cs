using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UltimateSurvival;
using UnityEngine.UI;

namespace RobotTask
{
    /// <summary>
    /// Base for a robot type. It holds the data shown in the task panel and keeps the health and
    /// battery properties in step with its RobotAI.
    /// </summary>
    [System.Serializable]
    public class BaseRobotType : MonoBehaviour
    {
        [SerializeField] private GameObject robot;
        [SerializeField] private RobotAI robotAI;
        [SerializeField] private GameObject[] robotAdditionalComponents;

        [SerializeField] private int robotID;
        [SerializeField] private string robotName;
        [SerializeField, TextArea] private string robotDescription;
        [SerializeField] private Sprite robotImage;

        [SerializeField] protected string currentTaskName;
        [SerializeField] protected Sprite currentTaskImage;
        protected string currentTaskTarget = null;
        [SerializeField] private List<RobotProperty> robotProperties;


        [SerializeField] protected List<RobotTaskDelegate> robotTasks;
        /// <summary>
        /// Task delegates are looked up by position with ElementAt. Entries must be added in the
        /// order the panel's category indices use.
        /// </summary>
        protected Dictionary<System.Delegate, bool> robotTasksOrder;

        protected RobotTaskPanel robotTaskPanel;

        public GameObject Robot { get => robot; set => robot = value; }
        public RobotAI RobotAI { get => robotAI; set => robotAI = value; }
        public GameObject[] RobotAdditionalComponents => robotAdditionalComponents;
        public int RobotID { get => robotID; set => robotID = value; }
        public string RobotName { get => robotName; set => robotName = value; }
        public string RobotDescription => robotDescription;
        public Sprite RobotImage => robotImage;
        public string CurrentTaskName => currentTaskName;
        public Sprite CurrentTaskImage => currentTaskImage;
        public string CurrentTaskTarget { get => currentTaskTarget; set => currentTaskTarget = value; }
        public List<RobotProperty> RobotProperties => robotProperties;
        public Dictionary<System.Delegate, bool> RobotTasksOrder => robotTasksOrder;

        private RobotProperty healthProperty;
        private RobotProperty energyProperty;

        #region delegates
        public delegate void RobotTaskDelegate();   // part of task order delegates, it's shows which task added to execution
        public delegate void RobotCategoryTaskDelegate(List<ItemData> itemsData);
        #endregion

        //main function for robot type
        public virtual void Init(int ID)
        {
            //set order dictionary
            robotTasksOrder = new Dictionary<System.Delegate, bool>();

            //set task panel
            robotTaskPanel = UltimateSurvivalMod.GameControllerSecond.RobotTaskPanel;

            // Init must run before UpdatePropertiesValue. Until then, the health and energy
            // properties are null.
            robotID = ID;

            //set robot stats name
			//--set appropriate list (0 = health, 1 = energy)
			healthProperty = robotProperties[0];
			// robotProperties needs at least two entries, with health at 0 and energy at 1. A
			// shorter list throws ArgumentOutOfRangeException.
			energyProperty = robotProperties[1];
		}   // Init()

        //set task buttons and task order list
        public virtual void SetButtons(out List<string> buttonNames)
        {
            //create new button name list
            buttonNames = new List<string>();
        }   // SetButtons()

        #region Button and item event
        //invoke when button pressed (Robot Task Panel -> TaskPanel)
        public virtual void OnTaskButtonClick()
        {
            // Only SpottyType is mapped. Any other subclass reports RobotType.None with the event.
            global::RobotType robotType = global::RobotType.None;
            if (this is SpottyType) robotType = global::RobotType.Spotty;

            //add to order
            MonoSingleton<GameEvents>.Instance.CallOnRobotTaskReceived(robotType);
        }   // OnTaskButtonClick()  

        //custom invoke when category of task is more than one and switched when clicked (for example: mine task -> resource, tool hitspot and so on) (Robot Task Panel -> TaskPanel)
        public void OnCategoryButtonClick(int index, List<ItemData> itemsData)
        {
            (robotTasksOrder.ElementAt(index).Key as RobotCategoryTaskDelegate).Invoke(itemsData);
        }   // OnCategoryButtonClick()
 
        //called every time in Spawn() in TaskPanel.cs when object with instance came out to designated window parent (Robot Task Panel ->TaskPanel)
        public virtual void InitItem(GameObject newItem, ItemData itemData, int stateIndex, TaskPanel.CategoryItems items, TaskPanel.CategoriesHolder.HolderType holderType) { }   // InitItem()
		#endregion

		// set task status name for UI
		public void SetTaskName(string taskName)
        {
            // This only stores the name. The UI picks it up the next time it reads
            // CurrentTaskName.
            currentTaskName = taskName;
        }

		// set task status image for UI
		public void SetTaskImage(Sprite taskImage)
        {
            currentTaskImage = taskImage;
        }

		//this function is updating robot properties (hp and battery)
		public void UpdatePropertiesValue()
        {
            //set battery value
            if (energyProperty.currentValue != robotAI.CurrentBattery) energyProperty.currentValue = robotAI.CurrentBattery;

			//set hp value
			if (healthProperty.currentValue != robotAI.CurrentHP) healthProperty.currentValue = robotAI.CurrentHP;
		}
	}   // class BaseRobotType

    //this class shows robot's properties
    [System.Serializable]
    public class RobotProperty
    {
        public KeyTranslation propertyKey;
        /// <summary>
        /// The name is looked up on every read, so it follows the current language.
        /// </summary>
        public string PropertyName => Language.Get(propertyKey);
        public float minValue;
        public float maxValue;
        public float currentValue;

        public void UpdateValue(float newValue)
        {
            // Clamped to the range from minValue to maxValue. For example, 120 with a range of 0
            // to 100 becomes 100. Code that sets currentValue directly, as UpdatePropertiesValue
            // does, skips this clamp.
            currentValue = Mathf.Clamp(newValue, minValue, maxValue);
        }    // UpdateValue()
    }   // RobotProperty


    //this class controls robots fsm state and set them animations and appropriate behaviour
    public class RobotAI : MonoBehaviour
    {
        protected BaseRobotType robotType;
        public FSM.StateMachine FSM;   // part of class that works with navMesh, if none then work with transforms

        //robot status
        [Header("Status")]
        [Range(0, 100)][SerializeField] protected float currentHP = 100;
        /// <summary>
        /// The 0 to 100 range is enforced only in the inspector. The CurrentHP and CurrentBattery
        /// setters accept any value.
        /// </summary>
        [Range(0, 100)][SerializeField] protected float currentBattery = 100;

        //additional components
        [SerializeField] protected Animator animator;

        #region getter and setter
        /// <summary>
        /// RobotType must be set before the first Update. Update calls its UpdatePropertiesValue
        /// every frame.
        /// </summary>
        public BaseRobotType RobotType { get => robotType; set => robotType = value; }
        public Animator Animator => animator;
        public float CurrentBattery { get => currentBattery; set => currentBattery = value; }
        public float CurrentHP { get => currentHP; set => currentHP = value; }
		#endregion

		//update method 
		protected virtual void Update()
        {
            //update robot parameters
            robotType.UpdatePropertiesValue();
        }   // Update()
    }   // class RobotAI
}   // namespace RobotTask

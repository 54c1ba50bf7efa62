/*
 * Runs a list of configured actions on this GameObject when one chosen event arrives. The event
 * can be a Unity lifecycle, collision or trigger callback, an NGUI-style input message, or a
 * custom message sent by name. Each handler checks typeOfEvaluation, and for input events
 * nguiEventType, plus booleanValue or keyValue for press and key; on a match it calls
 * FireAllActions. FireAllActions starts a delayed coroutine for each clip not marked
 * isGlobalCoroutine. CUSTOM clips forward a message with a typed value to a target, while
 * UNITY_BUILT_IN clips change a component directly, and a clip with no target acts on this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace MELNERIO {
public class UnityTrigger : MonoBehaviour {
	/// <summary>
	/// Version stamped into currentVersion on new components; ConvertToNextVersion raises older
	/// values to it.
	/// </summary>
	public const int NEXT_VERSION = 1;

	/// <summary>
	/// One serialized action. callType picks which coroutine runs it, and valueType or builtInFunc
	/// picks which of the value fields below is read, so the other value fields are ignored for
	/// that clip.
	/// </summary>
	[System.Serializable]
	public class DHActionClip
	{
		public bool folded = true;
		public float delay = 0.0f;
		/// <summary>
		/// When null, both coroutines act on this component's own GameObject instead.
		/// </summary>
		public GameObject target = null;
		public bool useNameAsTarget = false;
		public string name;
		
		
		public CallType callType = CallType.UNITY_BUILT_IN;
		
		public BuiltInType builtInType = BuiltInType.GAMEOBJECT;
		/// <summary>
		/// Stored as an int and cast to the function enum matching builtInType, so the same number
		/// means different actions: 0 is ACTIVE under GAMEOBJECT but ENABLED under COLLIDER.
		/// </summary>
		public int builtInFunc = 0;
		/// <summary>
		/// Method name passed to SendMessage, or the event name given to UIViewObject.OnViewEvent.
		/// </summary>
		public string messageToSend;
		
		/// <summary>
		/// Chooses the one value sent with a custom message: NONE sends the message alone, and
		/// SELF_GAMEOBJECT sends this component's GameObject rather than a stored field.
		/// </summary>
		public DataType valueType = DataType.NONE;
		/// <summary>
		/// Cast with `as` to GameObject, Transform or AudioClip depending on the action, so an
		/// asset of the wrong type arrives as null rather than throwing.
		/// </summary>
		public Object objectValue;
		public bool boolValue = false;
		public int intValue = 0;
		public float floatValue = 0f;
		public string stringValue;
		public Vector3 vector3Value;
		
		/// <summary>
		/// Routes a CUSTOM clip to the target's UIViewObject component instead of SendMessage.
		/// </summary>
		public bool isSendingToUIViewObject;
		public bool isGlobalCoroutine = false;
	}
	
	/// <summary>
	/// Only the handler matching this value fires the actions, so each component reacts to a single
	/// kind of event.
	/// </summary>
	public EvaluationType typeOfEvaluation = EvaluationType.OnEnable;
	/// <summary>
	/// Consulted only when typeOfEvaluation is OnNGUITrigger.
	/// </summary>
	public NGUIEventType nguiEventType = NGUIEventType.OnClick;
	/// <summary>
	/// Compared exactly, with ==, against the string passed to OnCustomTriggerWithValue.
	/// </summary>
	public string customTriggerName;
	/// <summary>
	/// For OnPress, chooses the firing edge: true fires on press and false on release.
	/// </summary>
	public bool booleanValue = false;
	public KeyCode keyValue = KeyCode.A;
	/// <summary>
	/// Clips are started in list order each time the event fires, and a clip listed twice runs
	/// twice.
	/// </summary>
	public List<DHActionClip> arrayOfObject = new List<DHActionClip>();
	
	public enum NGUIEventType
	{
		OnClick,
		OnDoubleClick,
		OnSelect,
		OnPress,
		OnHover,
		OnDrag,
		OnDrop,
		OnInput,
		OnTooltip,
		OnScroll,
		OnKey,
	};
	
	public enum DataType
	{
		NONE,
		BOOL,
		INT,
		FLOAT,
		STRING,
		VECTOR3,
		TRANSFORM,
		GAMEOBJECT,
		SELF_GAMEOBJECT,
	};
	
	public enum EvaluationType
	{
		OnEnable,
		OnDisable,
		OnCollisionEnter,
		OnCollisionExit,
		OnTriggerEnter,
		OnTriggerExit,
		OnNGUITrigger,
		OnCustomTrigger,
		OnCustomTriggerWithValue,
		OnStart,
	}
	
	/// <summary>
	/// Selects which function enum builtInFunc is cast to in CallBuiltInCoroutine.
	/// </summary>
	public enum BuiltInType
	{
		GAMEOBJECT,
		RIGID_BODY,
		COLLIDER,
		ANIMATION,
		LIGHT,
		TRANSFORM,
		AUDIOSOURCE,
		PARTICLE,
		SYSTEM,
	}
	
	public enum CallType
	{
		UNITY_BUILT_IN,
		CUSTOM,
	}

	/// <summary>
	/// builtInFunc stores a member's numeric position, so inserting or reordering members in these
	/// enums changes what saved clips do.
	/// </summary>
	public enum GameObjectFunction
	{
		ACTIVE,
		ACTIVE_TOGGLE,
		ACTIVE_CHILDS,
		ACTIVE_CHILDS_TOGGLE,
		DESTROY,
		INSTANTIATE,
		INSTANTIATE_UI,
	}
	public enum ColliderFunction
	{
		ENABLED,
		ENABLED_TOGGLE,
	}
	public enum AnimationFunction
	{
		ENABLED,
		ENABLED_TOGGLE,
		PLAY,
		CROSSFADE,
		BLEND,
		STOP,
	}
	public enum RigidBodyFunction
	{
		SET_VELOCITY,
		APPLY_FORCE,
	};
	public enum LightFunction
	{
		ENABLED,
		ENABLED_TOGGLE,
	}
	public enum TransformFunction
	{
		WPOSITION,
		LPOSITION,
		WROTATION,
		LROTATION,
		WSCALE,
		LSCALE,
		LOOK_AT,
		DIRECTION,
	}
	
	public enum AudioSourceFunction
	{
		ENABLED,
		ENABLED_TOGGLE,
		PLAYCLIP,
		SET_VOLUME,
	}
	
	public enum ParticleFunction
	{
		EMISSION,
		EMISSION_TOGGLE,
		CLEAR,
	}
	
	public enum SystemFunction
	{
		LOG,
	}
	
	/// <summary>
	/// Serialized per component; it starts at NEXT_VERSION, so only data saved with a lower number
	/// falls below it.
	/// </summary>
	public int currentVersion = NEXT_VERSION;
	
	void Start()
	{
		// Start runs once after the first OnEnable, so OnStart fires a single time while OnEnable
		// fires again on each reactivation.
		if(this.typeOfEvaluation == EvaluationType.OnStart)
		{
			FireAllActions();
		}
	}

	void OnEnable()
	{
		if(typeOfEvaluation == EvaluationType.OnEnable)
		{
			FireAllActions();
		}
	}
	
	void OnDisable()
	{
		// Unity also calls OnDisable before the component is destroyed, so these actions fire on
		// destruction too.
		if(typeOfEvaluation == EvaluationType.OnDisable)
		{
			FireAllActions();
		}
	}
	
	void OnCollisionEnter()
	{
		// Declared without the Collision parameter, so any collision fires the actions and nothing
		// about the other object is checked.
		if(typeOfEvaluation == EvaluationType.OnCollisionEnter)
		{
			FireAllActions();
		}
	}
	
	void OnCollisionExit()
	{
		if(typeOfEvaluation == EvaluationType.OnCollisionExit)
		{
			FireAllActions();
		}
	}
	
	void OnTriggerEnter()
	{
		// Nothing about the entering collider is read, so any collider that enters fires.
		if(typeOfEvaluation == EvaluationType.OnTriggerEnter)
		{
			FireAllActions();
		}
	}
	
	void OnTriggerExit()
	{
		if(typeOfEvaluation == EvaluationType.OnTriggerExit)
		{
			FireAllActions();
		}
	}

	// NGUI Message
	void OnClick()
	{
		// These handlers are reached by message name, and most ignore the event's argument; only
		// OnPress and OnKey filter on it.
		if(typeOfEvaluation == EvaluationType.OnNGUITrigger && nguiEventType == NGUIEventType.OnClick)
		{
			FireAllActions();
		}
	}

	void OnHover(bool isOver)
	{
		// isOver is ignored, so both entering and leaving the hover run the actions.
		if(typeOfEvaluation == EvaluationType.OnNGUITrigger && nguiEventType == NGUIEventType.OnHover)
		{
			FireAllActions();
		}
	}
	
	void OnPress(bool isDown)
	{
		if(typeOfEvaluation == EvaluationType.OnNGUITrigger && nguiEventType == NGUIEventType.OnPress)
		{
			// OnPress arrives for both down and up; with booleanValue false, the actions run on
			// release only.
			if(booleanValue == isDown)
			{
				FireAllActions();
			}
		}
	}
	
	void OnDoubleClick()
	{
		if(typeOfEvaluation == EvaluationType.OnNGUITrigger && nguiEventType == NGUIEventType.OnDoubleClick)
		{
			FireAllActions();
		}
	}
	
	
	void OnSelect(bool Selected)
	{
		// Selected is ignored, so both selection and deselection fire.
		if(typeOfEvaluation == EvaluationType.OnNGUITrigger && nguiEventType == NGUIEventType.OnSelect)
		{
			FireAllActions();
		}
	}
	
	void OnDrag(Vector2 Delta)
	{
		// Fires on every drag message, so one long drag can start the actions many times, with
		// their coroutines overlapping.
		if(typeOfEvaluation == EvaluationType.OnNGUITrigger && nguiEventType == NGUIEventType.OnDrag)
		{
			FireAllActions();
		}
	}
	
	void OnDrop(GameObject Drag)
	{
		if(typeOfEvaluation == EvaluationType.OnNGUITrigger && nguiEventType == NGUIEventType.OnDrop)
		{
			FireAllActions();
		}
	}
	
	void OnInput(string text)
	{
		if(typeOfEvaluation == EvaluationType.OnNGUITrigger && nguiEventType == NGUIEventType.OnInput)
		{
			FireAllActions();
		}
	}
	
	void OnTooltip(bool Show)
	{
		if(typeOfEvaluation == EvaluationType.OnNGUITrigger && nguiEventType == NGUIEventType.OnTooltip)
		{
			FireAllActions();
		}
	}
	
	void OnScroll(float Delta)
	{
		if(typeOfEvaluation == EvaluationType.OnNGUITrigger && nguiEventType == NGUIEventType.OnScroll)
		{
			FireAllActions();
		}
	}
	
	void OnKey(KeyCode Key)
	{
		if(typeOfEvaluation == EvaluationType.OnNGUITrigger && nguiEventType == NGUIEventType.OnKey)
		{
			// Other keys are ignored even when the event type matches.
			if(Key == keyValue)
			{
				FireAllActions();
			}
		}
	}
	
	// Custom Message
	void OnClick(GameObject NGUI)
	{
		
	}
	
	void OnCustomTriggerWithFunc(string Value)
	{
		// Tests OnCustomTrigger and ignores Value, so it behaves exactly like OnCustomTrigger.
		if(typeOfEvaluation == EvaluationType.OnCustomTrigger)
		{
			FireAllActions();
		}
	}
	
	void OnCustomTrigger()
	{
		if(typeOfEvaluation == EvaluationType.OnCustomTrigger)
		{
			FireAllActions();
		}
	}
	
	void OnCustomTriggerWithValue(string Value)
	{
		if(typeOfEvaluation == EvaluationType.OnCustomTriggerWithValue)
		{
			// Lets several components share this mode and be told apart by name: a message
			// carrying "Open" fires only those whose customTriggerName is "Open".
			if(customTriggerName == Value)
			{
				FireAllActions();
			}
		}
	}

	void FireAllActions()
	{
		// A null list is skipped, and an empty list starts nothing.
		if ( arrayOfObject == null )
			return;
		
		// Each clip gets its own coroutine and all of them start in the same frame. Delays are
		// measured from the trigger, not chained, so delays of 1 and 2 run at 1s and 2s, not at 1s
		// and 3s. An inactive object (the disable event) cannot run coroutines, so they run on the
		// CoroutineHelper.
		MonoBehaviour runner = gameObject.activeInHierarchy ? (MonoBehaviour)this : MonoSingleton<CoroutineHelper>.Instance;
		// Each coroutine holds its clip by reference, so edits to a clip during its delay change
		// what finally runs.
		foreach( DHActionClip temp in arrayOfObject)
		{
			switch(temp.callType)
			{
			case CallType.CUSTOM:
				if( temp.isGlobalCoroutine == true )
				{
				}
				else
				{
					runner.StartCoroutine(CallCustomCoroutine(temp));
				}
				break;
			case CallType.UNITY_BUILT_IN:
				if( temp.isGlobalCoroutine == true )
				{
				}
				else
				{
					runner.StartCoroutine(CallBuiltInCoroutine(temp));
				}
				break;
			}
		}
	}

	IEnumerator CallCustomCoroutine(DHActionClip ClipObject)
	{
		// The wait uses scaled time, so a timeScale of 0 holds the action back. Even a zero delay
		// defers the action past this frame. If this object is deactivated or destroyed while
		// waiting, Unity stops the coroutine and the action never runs (unless it runs on the
		// CoroutineHelper).
		yield return new WaitForSeconds(ClipObject.delay);
		
		
		// Resolved after the wait. A target destroyed during the delay compares equal to null, so
		// the action falls back to this object.
		GameObject Target = ClipObject.target;
		if( Target == null )
		{
			Target = this.gameObject;
		}
		
		if( ClipObject.isSendingToUIViewObject )
		{
			// Without a UIViewObject on the target, the action ends silently and no SendMessage is
			// tried.
			UIViewObject ViewObject = Target.GetComponent<UIViewObject>();
			if( ViewObject == null)
			{
				yield break;
			}
			
			// Each case picks the OnViewEvent overload by the static type of the value passed.
			switch(ClipObject.valueType)
			{
			case DataType.NONE:
				ViewObject.OnViewEvent(ClipObject.messageToSend);
				break;
			case DataType.BOOL:
				ViewObject.OnViewEvent(ClipObject.messageToSend, ClipObject.boolValue);
				break;
			case DataType.FLOAT:
				ViewObject.OnViewEvent(ClipObject.messageToSend, ClipObject.floatValue);
				break;
			case DataType.GAMEOBJECT:
				ViewObject.OnViewEvent(ClipObject.messageToSend, ClipObject.objectValue as GameObject);
				break;
			case DataType.INT:
				ViewObject.OnViewEvent(ClipObject.messageToSend, ClipObject.intValue);
				break;
			case DataType.STRING:
				ViewObject.OnViewEvent(ClipObject.messageToSend, ClipObject.stringValue);
				break;
			case DataType.TRANSFORM:
				ViewObject.OnViewEvent(ClipObject.messageToSend, ClipObject.objectValue as Transform);
				break;
			case DataType.VECTOR3:
				ViewObject.OnViewEvent(ClipObject.messageToSend, ClipObject.vector3Value);
				break;
			case DataType.SELF_GAMEOBJECT:
				ViewObject.OnViewEvent(ClipObject.messageToSend, this.gameObject);
				break;
			}
			yield break;
		}
		else
		{
			// DontRequireReceiver lets the message go unhandled without an error. SendMessage
			// reaches components on Target itself, not on its children.
			switch(ClipObject.valueType)
			{
			case DataType.NONE:
				Target.SendMessage(ClipObject.messageToSend, SendMessageOptions.DontRequireReceiver);
				break;
			case DataType.BOOL:
				Target.SendMessage(ClipObject.messageToSend, ClipObject.boolValue, SendMessageOptions.DontRequireReceiver);
				break;
			case DataType.FLOAT:
				Target.SendMessage(ClipObject.messageToSend, ClipObject.floatValue, SendMessageOptions.DontRequireReceiver);
				break;
			case DataType.GAMEOBJECT:
				Target.SendMessage(ClipObject.messageToSend, ClipObject.objectValue as GameObject, SendMessageOptions.DontRequireReceiver);
				break;
			case DataType.INT:
				Target.SendMessage(ClipObject.messageToSend, ClipObject.intValue, SendMessageOptions.DontRequireReceiver);
				break;
			case DataType.STRING:
				Target.SendMessage(ClipObject.messageToSend, ClipObject.stringValue, SendMessageOptions.DontRequireReceiver);
				break;
			case DataType.TRANSFORM:
				Target.SendMessage(ClipObject.messageToSend, ClipObject.objectValue as Transform, SendMessageOptions.DontRequireReceiver);
				break;
			case DataType.VECTOR3:
				Target.SendMessage(ClipObject.messageToSend, ClipObject.vector3Value, SendMessageOptions.DontRequireReceiver);
				break;
			case DataType.SELF_GAMEOBJECT:
				Target.SendMessage(ClipObject.messageToSend, this.gameObject, SendMessageOptions.DontRequireReceiver);
				break;
			}
		}
	}
	
	IEnumerator CallBuiltInCoroutine(DHActionClip ClipObject )
	{
		// Same scaled-time delay as in CallCustomCoroutine.
		yield return new WaitForSeconds(ClipObject.delay);
	
		GameObject Target = ClipObject.target;
		if( Target == null )
		{
			Target = this.gameObject;
		}		
		
		switch(ClipObject.builtInType)
		{
		case BuiltInType.GAMEOBJECT:
			// A builtInFunc with no matching case falls through the switch and does nothing.
			switch((GameObjectFunction)ClipObject.builtInFunc)
			{
			case GameObjectFunction.ACTIVE:
				Target.SetActive( ClipObject.boolValue );
				break;
			case GameObjectFunction.ACTIVE_TOGGLE:
				// Toggles activeSelf, the object's own flag, so under an inactive parent the flag
				// flips but the object stays hidden.
				Target.SetActive( Target.activeSelf ? false : true );
				break;
			case GameObjectFunction.ACTIVE_CHILDS:
				// Iterating a Transform yields only its direct children; grandchildren keep their
				// state.
				foreach( Transform TR in Target.transform )
				{
					TR.gameObject.SetActive( ClipObject.boolValue );
				}
				break;
			case GameObjectFunction.ACTIVE_CHILDS_TOGGLE:
				foreach( Transform TR in Target.transform )
				{
					TR.gameObject.SetActive( TR.gameObject.activeSelf ? false : true );
				}
				break;
			case GameObjectFunction.DESTROY:
				if( Target != null )
				{
					Destroy( Target );
				}
				break;
			case GameObjectFunction.INSTANTIATE:
				// The copy is placed at the prefab's saved position with no parent.
				Instantiate( ClipObject.objectValue );
				break;
			case GameObjectFunction.INSTANTIATE_UI:
				// The copy goes under the first object named "Anchor" in a scene-wide search.
				// Setting transform.parent keeps the world transform and rewrites the local
				// values, so the saved local scale and position are restored afterwards.
				GameObject	tempGameObject	=	Instantiate( ClipObject.objectValue ) as GameObject;
				GameObject 	Anchor			= 	GameObject.Find("Anchor");
				Vector3 	beforeScale 	= 	tempGameObject.transform.localScale;
				Vector3 	beforeLocalPos 	= 	tempGameObject.transform.localPosition;
				
				tempGameObject.transform.parent 		= 	Anchor.transform;
				tempGameObject.transform.localScale 	= 	beforeScale;
				tempGameObject.transform.localPosition 	= 	beforeLocalPos;
				break;
			}
			break;
		case BuiltInType.COLLIDER:
			switch((ColliderFunction)ClipObject.builtInFunc)
			{
			case ColliderFunction.ENABLED:
				Target.GetComponent<Collider>().enabled = ClipObject.boolValue;
				break;
			case ColliderFunction.ENABLED_TOGGLE:
				Target.GetComponent<Collider>().enabled = Target.GetComponent<Collider>().enabled ? false : true;
				break;
			}
			break;
		case BuiltInType.ANIMATION:
			switch((AnimationFunction)ClipObject.builtInFunc)
			{
			case AnimationFunction.ENABLED:
				Target.GetComponent<Animation>().enabled = ClipObject.boolValue;
				break;
			case AnimationFunction.ENABLED_TOGGLE:
				Target.GetComponent<Animation>().enabled = Target.GetComponent<Animation>().enabled ? false : true;
				break;
			case AnimationFunction.PLAY:
				Target.GetComponent<Animation>().Play(ClipObject.stringValue);
				break;
			case AnimationFunction.CROSSFADE:
				Target.GetComponent<Animation>().CrossFade(ClipObject.stringValue);
				break;
			case AnimationFunction.BLEND:
				Target.GetComponent<Animation>().Blend(ClipObject.stringValue);
				break;
			case AnimationFunction.STOP:
				// A non-empty stringValue stops that one clip; an empty one stops every clip on
				// the Animation.
				if( ClipObject.stringValue.Length > 0)
				{
					Target.GetComponent<Animation>().Stop(ClipObject.stringValue);
				}
				else
				{
					Target.GetComponent<Animation>().Stop();
				}
				break;
			}
			break;
		case BuiltInType.RIGID_BODY:
			switch((RigidBodyFunction)ClipObject.builtInFunc)
			{
			case RigidBodyFunction.SET_VELOCITY:
				// SET_VELOCITY replaces the velocity outright.
				Target.GetComponent<Rigidbody>().velocity = ClipObject.vector3Value;
				break;
			case RigidBodyFunction.APPLY_FORCE:
				// AddForce uses the default ForceMode.Force for a single step: a force of
				// (0,100,0) on a 1 kg body with a 0.02 s fixed step adds 2 m/s upward.
				Target.GetComponent<Rigidbody>().AddForce(ClipObject.vector3Value);
				break;
			}
			break;
		case BuiltInType.LIGHT:
			switch((LightFunction)ClipObject.builtInFunc)
			{
			case LightFunction.ENABLED:
				break;
			case LightFunction.ENABLED_TOGGLE:
				break;
			}
			break;
		case BuiltInType.TRANSFORM:
			switch((TransformFunction)ClipObject.builtInFunc)
			{
			case TransformFunction.WPOSITION:
				Target.transform.position = ClipObject.vector3Value;
				break;
			case TransformFunction.LPOSITION:
				Target.transform.localPosition = ClipObject.vector3Value;
				break;
			case TransformFunction.WROTATION:
				// vector3Value is read as Euler angles in degrees; for example, (0,90,0) turns the
				// object's forward toward world +X.
				Target.transform.rotation = Quaternion.Euler(ClipObject.vector3Value);
				break;
			case TransformFunction.LROTATION:
				Target.transform.localRotation = Quaternion.Euler(ClipObject.vector3Value);
				break;
			case TransformFunction.WSCALE:
				Target.transform.localScale = ClipObject.vector3Value;
				break;
			case TransformFunction.LSCALE:
				Target.transform.localScale = ClipObject.vector3Value;
				break;
			case TransformFunction.LOOK_AT:
				// A GameObject stored in objectValue becomes null after this cast, so the field
				// must hold a Transform.
				Target.transform.LookAt(ClipObject.objectValue as Transform);
				break;
			case TransformFunction.DIRECTION:
				// Rotates the object so its forward points along vector3Value, which need not be
				// normalized.
				Target.transform.forward = ClipObject.vector3Value;
				break;
			}
			break;
		case BuiltInType.AUDIOSOURCE:
			switch((AudioSourceFunction)ClipObject.builtInFunc)
			{
			case AudioSourceFunction.ENABLED:
				Target.GetComponent<AudioSource>().enabled = ClipObject.boolValue;
				break;
			case AudioSourceFunction.PLAYCLIP:
				// The clip is skipped entirely when the effect-sound setting is off.
				if(MonoSingleton<GameOptionController>.Instance.GetSettingBoolean(GameOptionController.STATUS.EFFECT_SOUND) == false)
					break;
				// An AudioSource is added on first use with playOnAwake off, then reused on later
				// calls.
				if(Target.GetComponent<AudioSource>() == null )
				{
					Target.AddComponent<AudioSource>();
					Target.GetComponent<AudioSource>().playOnAwake = false;
				}
				Target.GetComponent<AudioSource>().clip = ClipObject.objectValue as AudioClip;
				Target.GetComponent<AudioSource>().Play();
				break;
			case AudioSourceFunction.SET_VOLUME:
				if(Target.GetComponent<AudioSource>() == null )
				{
					Target.AddComponent<AudioSource>();
				}
				// AudioSource clamps volume to the 0–1 range.
				Target.GetComponent<AudioSource>().volume = ClipObject.floatValue;
				break;
			}
			break;
		case BuiltInType.PARTICLE:
			switch((ParticleFunction)ClipObject.builtInFunc)
			{
			case ParticleFunction.EMISSION:
				Target.GetComponent<ParticleSystem>().enableEmission = ClipObject.boolValue;
				break;
			case ParticleFunction.EMISSION_TOGGLE:
				Target.GetComponent<ParticleSystem>().enableEmission
					= Target.GetComponent<ParticleSystem>().enableEmission ? false : true;
				break;
			case ParticleFunction.CLEAR:
				// Clear removes particles already alive but leaves the emission setting unchanged.
				Target.GetComponent<ParticleSystem>().Clear();
				break;
			}
			break;
		case BuiltInType.SYSTEM:
			SystemFunction TypeSystemFunction	= (SystemFunction)ClipObject.builtInFunc;
			switch(TypeSystemFunction)
			{
			case SystemFunction.LOG:
				// Logs stringValue to the Unity console.
				Debug.Log(ClipObject.stringValue);
				break;
			}
			break;
	
		}// end switch
	}// end CallBuiltInCoroutine
	
	/// <summary>
	/// Raises currentVersion to NEXT_VERSION when it is lower and otherwise returns at once. No
	/// clip fields are touched, so only the stamp changes.
	/// </summary>
	void ConvertToNextVersion()
	{
		if( currentVersion >= NEXT_VERSION )
			return;

		currentVersion = NEXT_VERSION;
	}
}
}

/*
 * Declares an Affect base class that carries only a kind tag, plus one empty subclass for each
 * Type member except None. Nothing here assigns AffectType or ties a subclass to its enum member,
 * so the runtime class and the tag are set independently.
 */
using UnityEngine;
using System;

namespace MELNERIO
{
	public class Affect
	{
		public enum Type
		{
			/// <summary>
			/// None is -1 rather than the default 0, so an AffectType field that was never assigned
			/// reads as Delay, not None.
			/// </summary>
			None = -1,
			Delay = 0,
			Normal,
			DmgSkill,
			HealSkill,
			BuffSkill,
			ReflectNormal,
			ReflectSkill,
			Absorb,
			Dot,
			PosChange,
			PosExchange,
			Passive,
			AutoHeal,
			Counter,
			Fairy,
			Death,
		}

		public Type AffectType;
	}

	public class Affect_Delay : Affect
	{
	}

	public class Affect_Normal : Affect
	{
	}

	public class Affect_DmgSkill : Affect
	{
	}

	public class Affect_HealSkill : Affect
	{
	}

	public class Affect_BuffSkill : Affect
	{
	}

	public class Affect_ReflectNormal : Affect
	{
	}

	public class Affect_ReflectSkill : Affect
	{
	}

	public class Affect_Absorb : Affect
	{
	}

	public class Affect_Dot : Affect
	{
	}

	public class Affect_PosChange : Affect
	{
	}

	public class Affect_PosExchange : Affect
	{
	}

	public class Affect_Passive : Affect
	{
	}

	public class Affect_AutoHeal : Affect
	{
	}

	public class Affect_Counter : Affect
	{
	}

	public class Affect_Fairy : Affect
	{
	}

	public class Affect_Death : Affect
	{
	}
}

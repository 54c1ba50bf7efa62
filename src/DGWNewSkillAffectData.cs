/*
 * An empty Unity component; it holds no fields or behavior.
 */
using UnityEngine;

namespace MELNERIO
{
	public class DGWNewSkillAffectData : MonoBehaviour
	{
		public DGWNewSkillAffectData ()
		{
		}		
	}
}

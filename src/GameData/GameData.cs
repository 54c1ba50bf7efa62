namespace GameData
{
	// The hero attributes that buff texts name (BuffData.FactorApplyCondition); the numbers are
	// those of MELNERIO.BaseData.Character's enums.
	public enum ECLASS { TANKER, DEALER, MEZER, HEALER }
	public enum EATKTYPE { NEAR, FAR }
	public enum EELEMENT { WATER, FIRE, TREE, LIGHT, DARKNESS }
	public enum EREGION { AKERON, JURION, GANID, PROGSS, RAID_SANDWORM }
	public enum EAROW { FRONT, REAR }
	public enum EBATTLE_EFFECT { Spine, Fire, Rain, Lightning, Ghost, Wind, Fog }
}

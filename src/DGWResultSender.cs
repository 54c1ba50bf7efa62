/*
 * Reports finished battles to the game server and hands the result back to the caller, and also
 * loads skill effect timing from XML. Each Send method first stores its result object and callback
 * in the static tempInfo and tempDelegate fields, then encodes the result into an HTTPRequest and
 * posts it through the shared GameHTTPHandler_Clone. The matching response handler lets SelfInfo
 * apply the reply, then calls the stored delegate with the stored result. DGWSkillEffectController
 * parses an effect XML into lists of EffectPack entries and an index-keyed dictionary of hit sets,
 * and estimates play time from the last entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace MELNERIO
{
    public class DGWResultSender
    {
        /// <summary>
        /// Shared by every Send method and read by the response handlers; a second Send before the
        /// first reply arrives replaces it, so callers should wait for each callback before sending
        /// again.
        /// </summary>
        static ResultInfoBase tempInfo;
        /// <summary>
        /// Invoked exactly once per response handler, after SelfInfo has already processed the
        /// reply, so the callback sees updated player state.
        /// </summary>
        static ResultReceiver tempDelegate;

        /// <summary>
        /// Posts a PvE result to the "pveend" endpoint; OnPvEEndResponse later copies win details
        /// from the reply back into this same pveInfo object.
        /// </summary>
        public static void SendPVEResultToServer(PVEResultInfo pveInfo, ResultReceiver delegateObject)
        {
            tempInfo = pveInfo;
            tempDelegate = delegateObject;

            // Field names must match what the server reads; the same block of fields is repeated
            // in the honor, equip and generic senders below.
            HTTPRequest req = new HTTPRequest("pveend");
            req.EncodeBool("IsWin", pveInfo.IsWin);
            req.EncodeInt("TurnCnt", pveInfo.TurnCount);
            req.EncodeInt("CurrRound", pveInfo.CurrRound);
            req.EncodeBool("UseFriendDeck", pveInfo.DidUsedFriendDeck);
            // A lost battle always sends an empty DeadSlotIdxs list, so the server only receives
            // dead slots for wins.
            if (pveInfo.IsWin)
            {
                req.EncodeList("DeadSlotIdxs", pveInfo.OurDeadSlots);
            }
            else
            {
                req.EncodeList("DeadSlotIdxs", new List<int>());
            }
            req.EncodeBool("IsSpeedChanged", pveInfo.IsSpeedChanged);
            req.EncodeInt("TacticsChangeCount", pveInfo.TacticsChangeCount);
            req.EncodeInt("SkillPreselectCount", pveInfo.SkillPreselectCount);
            // BattlePoint is computed from the currently selected normal deck at send time, not
            // taken from pveInfo.
            req.EncodeInt("BattlePoint", Util.GetUserStatPoint(SelfInfo.Instance.GetNormalSelCharDeck()));

            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(
                req, OnPvEEndResponse);
        }

        /// <summary>
        /// Shared by SendPVEResultToServer and SendResultToServer; it casts tempInfo to
        /// PVEResultInfo, so both callers must have stored a PVEResultInfo or the cast throws
        /// InvalidCastException.
        /// </summary>
        private static void OnPvEEndResponse(HTTPResponse res, params object[] param)
        {
            // Player state is updated before the result object is filled in and handed back.
            SelfInfo.Instance.EndPvE(res,false);

            PVEResultInfo info = (PVEResultInfo)tempInfo;

            // Only wins read ActID; on a loss ActID keeps whatever value the caller set.
            if (info.IsWin == true)
            {
                info.ActID = res.DecodeInt(4, 0, "ActID");

                // Dungeon fields are decoded only for adventure acts; for other acts DungeonID,
                // Difficulty and ClrCnt are left unchanged.
                if (BaseData.Act.IsAdventure(info.ActID) == true)
                {
                    info.DungeonID = res.DecodeInt(4, 0, "DungeonID");
                    info.Difficulty = res.DecodeInt(4, 0, "Difficulty");
                    info.ClrCnt = res.DecodeInt(4, 0, "ClrCnt");
                }
            }

            // The same object passed to the Send call is returned, now carrying the decoded
            // fields.
            tempDelegate(info);
        }

        /// <summary>
        /// Uses the "endPvEHonor" endpoint; the request body is identical to the plain PvE one, but
        /// the reply is handed to SelfInfo.EndHonorDungeon and nothing is decoded into pveInfo.
        /// </summary>
        public static void SendHonorDungeonResultToServer(PVEResultInfo pveInfo, ResultReceiver delegateObject)
        {
            tempInfo = pveInfo;
            tempDelegate = delegateObject;

            HTTPRequest req = new HTTPRequest("endPvEHonor");
            req.EncodeBool("IsWin", pveInfo.IsWin);
            req.EncodeInt("TurnCnt", pveInfo.TurnCount);
            req.EncodeInt("CurrRound", pveInfo.CurrRound);
            req.EncodeBool("UseFriendDeck", pveInfo.DidUsedFriendDeck);
            if (pveInfo.IsWin)
            {
                req.EncodeList("DeadSlotIdxs", pveInfo.OurDeadSlots);
            }
            else
            {
                req.EncodeList("DeadSlotIdxs", new List<int>());
            }
            req.EncodeBool("IsSpeedChanged", pveInfo.IsSpeedChanged);
            req.EncodeInt("TacticsChangeCount", pveInfo.TacticsChangeCount);
            req.EncodeInt("SkillPreselectCount", pveInfo.SkillPreselectCount);
            req.EncodeInt("BattlePoint", Util.GetUserStatPoint(SelfInfo.Instance.GetNormalSelCharDeck()));

            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest( req, HonorDungeonEndResponse);
        }

        /// <summary>
        /// Unlike OnPvEEndResponse, this returns the stored info unchanged, with no ActID or
        /// dungeon fields read from the reply.
        /// </summary>
        static void HonorDungeonEndResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.EndHonorDungeon(res);

            PVEResultInfo info = (PVEResultInfo)tempInfo;            
            tempDelegate(info);
        }

        /// <summary>
        /// Same request layout as the honor sender, posted to "endPvEEquip" and finished by
        /// EquipDungeonEndResponse.
        /// </summary>
        public static void SendEquipDungeonResultToServer(PVEResultInfo pveInfo, ResultReceiver delegateObject)
        {
            tempInfo = pveInfo;
            tempDelegate = delegateObject;

            HTTPRequest req = new HTTPRequest("endPvEEquip");
            req.EncodeBool("IsWin", pveInfo.IsWin);
            req.EncodeInt("TurnCnt", pveInfo.TurnCount);
            req.EncodeInt("CurrRound", pveInfo.CurrRound);
            req.EncodeBool("UseFriendDeck", pveInfo.DidUsedFriendDeck);
            if (pveInfo.IsWin)
            {
                req.EncodeList("DeadSlotIdxs", pveInfo.OurDeadSlots);
            }
            else
            {
                req.EncodeList("DeadSlotIdxs", new List<int>());
            }
            req.EncodeBool("IsSpeedChanged", pveInfo.IsSpeedChanged);
            req.EncodeInt("TacticsChangeCount", pveInfo.TacticsChangeCount);
            req.EncodeInt("SkillPreselectCount", pveInfo.SkillPreselectCount);
            req.EncodeInt("BattlePoint", Util.GetUserStatPoint(SelfInfo.Instance.GetNormalSelCharDeck()));

            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, EquipDungeonEndResponse);
        }

        static void EquipDungeonEndResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.EndEquipDungeon(res);

            PVEResultInfo info = (PVEResultInfo)tempInfo;
            tempDelegate(info);
        }

        /// <summary>
        /// Guild battle results carry only the score and a battle point; turn, round and dead-slot
        /// fields are not sent.
        /// </summary>
        public static void SendGuildBattleResultToServer(SandbagResultInfo pveInfo, ResultReceiver delegateObject)
        {
            tempInfo = pveInfo;
            tempDelegate = delegateObject;

            // The endpoint name differs from the method name; the reply is processed by
            // SelfInfo.EndGuildBattleDungeon.
            HTTPRequest req = new HTTPRequest("endSandbagBoss");
            req.EncodeInt("Score", pveInfo.Score);
            // Uses the guild battle deck rather than the normal selected deck to compute
            // BattlePoint.
            req.EncodeInt("BattlePoint", Util.GetUserStatPoint(SelfInfo.Instance.GetGuildBattleCharDeck()));

            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, GuildBattleEndResponse);
        }

        static void GuildBattleEndResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.EndGuildBattleDungeon(res);

            // The cast succeeds because SendGuildBattleResultToServer only accepts a
            // SandbagResultInfo.
            SandbagResultInfo info = (SandbagResultInfo)tempInfo;
            tempDelegate(info);
        }

        /// <summary>
        /// Sends the same "pveend" request as SendPVEResultToServer but accepts the base type;
        /// since the reply goes through OnPvEEndResponse, info must still be a PVEResultInfo at
        /// runtime.
        /// </summary>
        public static void SendResultToServer(ResultInfoBase info, ResultReceiver delegateObject)
        {
            tempInfo = info;
            tempDelegate = delegateObject;

            HTTPRequest req = new HTTPRequest("pveend");
            req.EncodeBool("IsWin", info.IsWin);
            req.EncodeInt("TurnCnt", info.TurnCount);
            req.EncodeInt("CurrRound", info.CurrRound);
            req.EncodeBool("UseFriendDeck", info.DidUsedFriendDeck);
            if (info.IsWin)
            {
                // tempInfo was assigned from info just above, so this sends info's own dead slots.
                req.EncodeList("DeadSlotIdxs", tempInfo.OurDeadSlots);
            }
            else
            {
                req.EncodeList("DeadSlotIdxs", new List<int>());
            }
            req.EncodeBool("IsSpeedChanged", info.IsSpeedChanged);
            req.EncodeInt("TacticsChangeCount", info.TacticsChangeCount);
            req.EncodeInt("SkillPreselectCount", info.SkillPreselectCount);
            req.EncodeInt("BattlePoint", Util.GetUserStatPoint(SelfInfo.Instance.GetNormalSelCharDeck()));

            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(
                req, OnPvEEndResponse);
        }

        /// <summary>
        /// Posts to "pvpend"; unlike the PvE senders it adds KillCnt and sends no BattlePoint.
        /// </summary>
        public static void SendPvPResultToServer(ResultInfoBase info, ResultReceiver delegateObject)
        {
            tempInfo = info;
            tempDelegate = delegateObject;

            HTTPRequest req = new HTTPRequest("pvpend");
            req.EncodeBool("IsWin", info.IsWin);
            req.EncodeInt("TurnCnt", info.TurnCount);
            req.EncodeInt("CurrRound", info.CurrRound);
            req.EncodeBool("UseFriendDeck", info.DidUsedFriendDeck);

            // On a win KillCnt is fixed at 0 and our dead slots are sent; on a loss our dead slots
            // are replaced by an empty list and KillCnt is the size of EnemyDeadSlots, e.g. three
            // enemy slots dead gives KillCnt 3.
            if (info.IsWin)
            {
                req.EncodeList("DeadSlotIdxs", info.OurDeadSlots);
                req.EncodeInt("KillCnt", 0);
            }
            else
            {
                req.EncodeList("DeadSlotIdxs", new List<int>());
                // EnemyDeadSlots must be non-null on a loss, since its Count is read here.
                req.EncodeInt("KillCnt", info.EnemyDeadSlots.Count);
            }

            req.EncodeBool("IsSpeedChanged", info.IsSpeedChanged);
            req.EncodeInt("TacticsChangeCount", info.TacticsChangeCount); 
            req.EncodeInt("SkillPreselectCount", info.SkillPreselectCount);

            NetSingleton<GameHTTPHandler_Clone>.instance.SendRequest(req, OnPvPEndResponse);
        }

        /// <summary>
        /// No cast is needed, so any ResultInfoBase stored by SendPvPResultToServer is returned as
        /// is.
        /// </summary>
        static void OnPvPEndResponse(HTTPResponse res, params object[] param)
        {
            SelfInfo.Instance.EndPvP(res);
            tempDelegate(tempInfo);
        }
    }

    /// <summary>
    /// Holds one battle's outcome; the Send methods read IsWin, TurnCount, CurrRound,
    /// DidUsedFriendDeck, the dead-slot lists and the speed, tactics and preselect counters, while
    /// OnPvEEndResponse writes ActID back.
    /// </summary>
    public class ResultInfoBase
    {
        /// <summary>
        /// The Prev fields start at -1 and are not read or written by the senders in this
        /// namespace.
        /// </summary>
        public int PrevUserLevel = -1;
        public long PrevUserEXP = -1;
        public long PrevGold = -1;

        public bool PrevGameWin;
        public Dictionary<ulong, SelfInfo.Character> PrevCharInven;
        public int BattleID = -1;

        public bool IsWin;
        public int TurnCount;
        public int CurrRound;
        public bool DidUsedFriendDeck;
        public List<int> OurDeadSlots;
        public List<int> EnemyDeadSlots;
        public bool IsSpeedChanged;
        public int TacticsChangeCount;
        public int SkillPreselectCount;
        public int ActID;
    }

    /// <summary>
    /// DungeonID, Difficulty and ClrCnt are filled by OnPvEEndResponse only for a win in an
    /// adventure act.
    /// </summary>
    public class PVEResultInfo : ResultInfoBase
    {
        public int DungeonID;
        public int Difficulty;
        public int ClrCnt;
    }

    /// <summary>
    /// Score is the only battle value encoded by SendGuildBattleResultToServer.
    /// </summary>
    public class SandbagResultInfo : ResultInfoBase
    {
        public int Score;
    }

    public class RaidResultInfo : ResultInfoBase
    {
        public List<ulong> UsedGuildUSNs;
        public bool DidKillFairy;
    }

    public class EventDungeonResultInfo : ResultInfoBase
    {
        public int BossHp;
    }

    public class GuildRaidDungeonResultInfo : ResultInfoBase
    {
        public int TotalDamage;
        public int BossHp;
    }

    /// <summary>
    /// Holds the effect timeline of one skill, filled from XML by EffectXmlLoad or MakerXmlLoader;
    /// loading appends to the existing lists, so repeated loads add duplicate entries.
    /// </summary>
    public class DGWSkillEffectController : MonoBehaviour
    {
        [System.Serializable]
        public class EffectPack
        {
            /// <summary>
            /// _startTime plus _aliveTime gives the pack's end time used by the play-time methods;
            /// _startDelayTime is not included in that sum.
            /// </summary>
            public float _startTime;
            public float _startDelayTime;
            public float _aliveTime;
            public bool isLocal;
            public bool isTargetPos;
            public bool isLookAt;

            public string _effectName = string.Empty;
            public string _soundName = string.Empty;
        }

        public enum ActionType
        {
            None = 0,
            Swing = 1,
            Missile = 2,
            Bomb = 3,
            Other = 4
        }

        public enum OrderType
        {
            None = 0,
            Random = 1,
            Custom = 2
        }

        /// <summary>
        /// Each list gets one EffectPack per child element of its XML section, in document order.
        /// </summary>
        public List<EffectPack> _castingEffect = new List<EffectPack>();
        public List<EffectPack> _actionEffect = new List<EffectPack>();
        public List<EffectPack> _cameraAndDamageEffect = new List<EffectPack>();
        public List<EffectPack> _hitEffect = new List<EffectPack>();

        public ActionType _actionType;
        public OrderType _hitOrderType;

        /// <summary>
        /// Keys are 0, 1, 2 and so on in the order the HitEffectSetList children appear, which
        /// GetEffectPackDicPlayTime relies on when it looks up the last set by key Count - 1.
        /// </summary>
        public Dictionary<int, List<EffectPack>> _hitEffectSetList = new Dictionary<int, List<EffectPack>>();
        /// <summary>
        /// Filled only by EffectXmlLoad; MakerXmlLoader does not read HitEffectOrderList.
        /// </summary>
        public List<int> _hitEffectOrderList = new List<int>();

        static Dictionary<string, int> wl;
        static Dictionary<string, int> wm;
        static Dictionary<string, int> wn;
        static Dictionary<string, int> wo;

        /// <summary>
        /// Returns the end time of the last pack only, assuming it finishes last; for packs (start
        /// 0, alive 1) and (start 0.5, alive 2) the result is 2.5. An empty list yields 0.
        /// </summary>
        public float GetEffectPackPlayTime(List<EffectPack> playEffectInfo)
        {
            float time = 0;
            if (playEffectInfo.Count > 0)
                time = playEffectInfo[playEffectInfo.Count - 1]._startTime + playEffectInfo[playEffectInfo.Count - 1]._aliveTime;

            return time;
        }

        /// <summary>
        /// Takes the set stored under key Count - 1 and returns the end time of its last pack, e.g.
        /// three sets give key 2; if that set's last pack starts at 1.2 with alive time 0.8 the
        /// result is 2.0. Zero sets or an empty last set give 0, and a dictionary whose keys are
        /// not 0..n-1 throws KeyNotFoundException.
        /// </summary>
        public float GetEffectPackDicPlayTime(Dictionary<int, List<EffectPack>> playEffectInfoDic)
        {
            float time = 0;
            if (playEffectInfoDic.Count > 0)
                if (playEffectInfoDic[playEffectInfoDic.Count - 1].Count > 0)
                    time = playEffectInfoDic[playEffectInfoDic.Count - 1][playEffectInfoDic[playEffectInfoDic.Count - 1].Count - 1]._startTime + playEffectInfoDic[playEffectInfoDic.Count - 1][playEffectInfoDic[playEffectInfoDic.Count - 1].Count - 1]._aliveTime;

            return time;
        }

        /// <summary>
        /// All parsing happens synchronously on the first MoveNext; the coroutine then yields null
        /// once and ends, so a caller can run it with StartCoroutine and continue on the next
        /// frame.
        /// </summary>
        public IEnumerator EffectXmlLoad(TextAsset text)
        {
            TextAsset xmlText = text;

            MemoryStream stream = new MemoryStream(xmlText.bytes);

            System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stream);
            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
            // The whole XML is loaded into a DOM, and only direct children of the root element are
            // inspected below; unknown element names are ignored.
            xmldoc.Load(xmlReader);

            System.Xml.XmlElement root = xmldoc.DocumentElement;
            System.Xml.XmlNodeList nodes = root.ChildNodes;
            // Children are handled in document order, so a section that appears twice is appended
            // twice.
            foreach (System.Xml.XmlNode node in nodes)
            {
                switch (node.Name)
                {
                    case "CastingEffect":
                        if (node.ChildNodes.Count > 0)
                        {
                            ChildNodeInfo(node.ChildNodes, _castingEffect);
                        }
                        break;

                    case "ActionEffect":
                        if (node.ChildNodes.Count > 0)
                        {
                            ChildNodeInfo(node.ChildNodes, _actionEffect);
                        }
                        break;

                    case "CameraAndDamageEffect":
                        if (node.ChildNodes.Count > 0)
                        {
                            ChildNodeInfo(node.ChildNodes, _cameraAndDamageEffect);
                        }
                        break;

                    case "HitEffectSetList":
                        if (node.ChildNodes.Count > 0)
                        {
                            ChildDicNodeInfo(node.ChildNodes, _hitEffectSetList);
                        }
                        break;

                    case "ActionType":
                        // Enum.Parse throws ArgumentException if the text is not an ActionType
                        // member name or number.
                        _actionType = (ActionType)System.Enum.Parse(typeof(ActionType), node.InnerText);
                        break;

                    case "HitEffectOrderType":
                        _hitOrderType = (OrderType)System.Enum.Parse(typeof(OrderType), node.InnerText);
                        break;

                    case "HitEffectOrderList":
                        if (node.ChildNodes.Count > 0)
                        {
                            OrderNumberNodeInfo(node.ChildNodes, _hitEffectOrderList);
                        }
                        break;
                }
            }

            // Closing the reader ends parsing; the MemoryStream holds only the asset bytes.
            xmlReader.Close();

            yield return null;
        }

        /// <summary>
        /// Same parsing as EffectXmlLoad but runs immediately instead of as a coroutine, and skips
        /// the HitEffectOrderList section, leaving _hitEffectOrderList untouched.
        /// </summary>
        public void MakerXmlLoader(TextAsset text)
        {
            TextAsset xmlText = text;

            MemoryStream stream = new MemoryStream(xmlText.bytes);

            System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(stream);
            System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
            xmldoc.Load(xmlReader);

            System.Xml.XmlElement root = xmldoc.DocumentElement;
            System.Xml.XmlNodeList nodes = root.ChildNodes;
            foreach (System.Xml.XmlNode node in nodes)
            {
                switch (node.Name)
                {
                    case "CastingEffect":
                        if (node.ChildNodes.Count > 0)
                        {
                            ChildNodeInfo(node.ChildNodes, _castingEffect);
                        }
                        break;

                    case "ActionEffect":
                        if (node.ChildNodes.Count > 0)
                        {
                            ChildNodeInfo(node.ChildNodes, _actionEffect);
                        }
                        break;

                    case "CameraAndDamageEffect":
                        if (node.ChildNodes.Count > 0)
                        {
                            ChildNodeInfo(node.ChildNodes, _cameraAndDamageEffect);
                        }
                        break;

                    case "HitEffectSetList":
                        if (node.ChildNodes.Count > 0)
                        {
                            ChildDicNodeInfo(node.ChildNodes, _hitEffectSetList);
                        }
                        break;

                    case "ActionType":
                        _actionType = (ActionType)System.Enum.Parse(typeof(ActionType), node.InnerText);
                        break;

                    case "HitEffectOrderType":
                        _hitOrderType = (OrderType)System.Enum.Parse(typeof(OrderType), node.InnerText);
                        break;
                }
            }

            xmlReader.Close();
        }

        /// <summary>
        /// Builds one EffectPack per child node and appends it to effectpack; settings that are
        /// absent keep their defaults, such as 0 for times and an empty string for names.
        /// </summary>
        void ChildNodeInfo(System.Xml.XmlNodeList nodeList, List<EffectPack> effectpack)
        {
            foreach (System.Xml.XmlNode node in nodeList)
            {
                // A new pack is created for every child node, even one with no recognised
                // settings, so the list length always equals the child count.
                EffectPack pack = new EffectPack();

                foreach (System.Xml.XmlNode config in node)
                {
                    switch (config.Name)
                    {
                        case "isLocal":
                            // Convert.ToBoolean accepts "true" or "false" in any casing and throws
                            // FormatException for other text.
                            pack.isLocal = Convert.ToBoolean(config.InnerText);
                            break;

                        case "isTargetPos":
                            pack.isTargetPos = Convert.ToBoolean(config.InnerText);
                            break;

                        case "isLookAt":
                            break;

                        case "startTime":
                            // Convert.ToSingle parses with the current culture, so a decimal
                            // separator that differs from the culture's fails or misreads.
                            pack._startTime = Convert.ToSingle(config.InnerText);
                            break;

                        case "startDelayTime":
                            pack._startDelayTime = Convert.ToSingle(config.InnerText);
                            break;

                        case "aliveTime":
                            pack._aliveTime = Convert.ToSingle(config.InnerText);
                            break;

                        case "effectName":
                            pack._effectName = config.InnerText;
                            break;

                        case "soundName":
                            pack._soundName = config.InnerText;
                            break;
                    }
                }
                effectpack.Add(pack);
            }
        }

        /// <summary>
        /// Each child of HitEffectSetList becomes one list of packs stored under its zero-based
        /// position; the keys restart at 0 on every call, so Dictionary.Add throws
        /// ArgumentException if the dictionary already holds those keys.
        /// </summary>
        void ChildDicNodeInfo(System.Xml.XmlNodeList nodeList, Dictionary<int, List<EffectPack>> effectpackDic)
        {
            int childCnt = 0;

            foreach (System.Xml.XmlNode node in nodeList)
            {
                List<EffectPack> effectpack = new List<EffectPack>();

                // Unlike ChildNodeInfo this goes one level deeper: set node, then pack node, then
                // setting nodes.
                foreach (System.Xml.XmlNode node_1 in node)
                {
                    EffectPack pack = new EffectPack();

                    foreach (System.Xml.XmlNode config in node_1)
                    {
                        switch (config.Name)
                        {
                            case "isLocal":
                                pack.isLocal = Convert.ToBoolean(config.InnerText);
                                break;

                            case "isTargetPos":
                                pack.isTargetPos = Convert.ToBoolean(config.InnerText);
                                break;

                            case "startTime":
                                pack._startTime = Convert.ToSingle(config.InnerText);
                                break;

                            case "startDelayTime":
                                pack._startDelayTime = Convert.ToSingle(config.InnerText);
                                break;

                            case "aliveTime":
                                pack._aliveTime = Convert.ToSingle(config.InnerText);
                                break;

                            case "effectName":
                                pack._effectName = config.InnerText;
                                break;

                            case "soundName":
                                pack._soundName = config.InnerText;
                                break;
                        }
                    }
                    effectpack.Add(pack);
                }
                // childCnt advances even for a set with no packs, so an empty set still takes a
                // key and keeps later keys aligned with document order.
                effectpackDic.Add(childCnt, effectpack);
                childCnt++;
            }
        }

        /// <summary>
        /// Appends each child's text as an int, in document order; Convert.ToInt32 throws
        /// FormatException for non-numeric text.
        /// </summary>
        void OrderNumberNodeInfo(System.Xml.XmlNodeList nodeList, List<int> orderNumberList)
        {
            foreach (System.Xml.XmlNode node in nodeList)
            {
                orderNumberList.Add(Convert.ToInt32(node.InnerText));
            }
        }
    }
}

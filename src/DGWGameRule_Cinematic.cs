/*
 * Sets up a scripted battle from a text asset instead of dungeon tables.
 * CharacterData.GetCinematicCharData parses the asset into three lists of character ID, level and
 * position. InitCinematic stores that data, then builds one ally team and two enemy teams from it
 * and pauses time. The reward, death, admin buff and enemy setting overrides do nothing or return
 * 0, so this mode grants no gold or items and applies no event buffs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static MELNERIO.SelfInfo;

namespace MELNERIO
{
    public class DGWGameRule_Cinematic : DGWGameRule
    {
        /// <summary>
        /// Parsed contents of the cinematic asset, with one list per team, each filled in file
        /// order.
        /// </summary>
        public class CharacterData {
            public class CharData {
                public int CharID;
                public int Lev;
                public int Pos;
            }

            public enum Phase {
                Normal = 0,
                PlayerCharTeam, FirstEnemyTeam, SecondEnemyTeam
            }

            /// <summary>
            /// Parser state; it is static, so GetCinematicCharData resets it to Normal on each
            /// call.
            /// </summary>
            private static Phase currPhase = Phase.Normal;

            public List<CharData> playerTeam = new List<CharData>();
            public List<CharData> firstEnemyTeam = new List<CharData>();
            public List<CharData> secondEnemyTeam = new List<CharData>();


            /// <summary>
            /// Reads the asset line by line. Tabs are removed and lines are trimmed; blank lines
            /// and lines starting with // are skipped. In Normal phase, a PlayerTeam,
            /// FirstEnemyTeam or SecondEnemyTeam header selects a list, and any other line is
            /// ignored. Each following line is one character until six have been read, and then
            /// parsing returns to Normal.
            /// </summary>
            public static CharacterData GetCinematicCharData() {
                CharacterData tempData = new CharacterData();
                currPhase = Phase.Normal;

                TextAsset textAsset = Util.GetTextAsset("CinematicBattleCharData");
                string[] lines = textAsset.text.Split('\n');

                Dictionary<string, string> charDictionary;

                int charCount = 0;

                foreach (string line in lines) {
                    string trimmedLine = line.Replace("\t", string.Empty).Trim();
                    if (trimmedLine.Length <= 0)
                        continue;
                    if (trimmedLine.Length >= 2 && trimmedLine[0] == '/' && trimmedLine[1] == '/')
                        continue;

                    switch (currPhase) {
                        case Phase.Normal:
                            if (trimmedLine == "PlayerTeam") {
                                currPhase = Phase.PlayerCharTeam;
                                charCount = 0;
                            }
                            if (trimmedLine == "FirstEnemyTeam") {
                                currPhase = Phase.FirstEnemyTeam;
                                charCount = 0;
                            }
                            if (trimmedLine == "SecondEnemyTeam") {
                                currPhase = Phase.SecondEnemyTeam;
                                charCount = 0;
                            }
                            break;
                        case Phase.PlayerCharTeam:
                            if (charCount >= 6) {
                                break;
                            }

                            // The line is split with ',' and ':' and must contain CharID, Level
                            // and Position keys; a missing key or a non-numeric value throws. A
                            // section with fewer than six lines makes the next header be read here
                            // as a character line.
                            charDictionary = Util.MakeParamAsKeyAndValueForm(trimmedLine, ',', ':');

                            CharData playerCharData = new CharData();
                            playerCharData.CharID = Convert.ToInt32(charDictionary["CharID"]);
                            playerCharData.Lev = Convert.ToInt32(charDictionary["Level"]);
                            playerCharData.Pos = Convert.ToInt32(charDictionary["Position"]);
                            
                            tempData.playerTeam.Add(playerCharData);

                            charCount += 1;

                            // After the sixth character the section ends, so any further lines
                            // before the next header fall into Normal and are ignored.
                            if (charCount == 6) {
                                currPhase = Phase.Normal;
                            }
                            break;
                        // The enemy sections follow the same six-line rule as the player section.
                        case Phase.FirstEnemyTeam:
                            if (charCount >= 6) {
                                break;
                            }

                            charDictionary = Util.MakeParamAsKeyAndValueForm(trimmedLine, ',', ':');

                            CharData firstEnemyCharData = new CharData();
                            firstEnemyCharData.CharID = Convert.ToInt32(charDictionary["CharID"]);
                            firstEnemyCharData.Lev = Convert.ToInt32(charDictionary["Level"]);
                            firstEnemyCharData.Pos = Convert.ToInt32(charDictionary["Position"]);

                            tempData.firstEnemyTeam.Add(firstEnemyCharData);

                            charCount += 1;

                            if (charCount == 6) {
                                currPhase = Phase.Normal;
                            }
                            break;
                        case Phase.SecondEnemyTeam:
                            if (charCount >= 6) {
                                break;
                            }

                            charDictionary = Util.MakeParamAsKeyAndValueForm(trimmedLine, ',', ':');

                            CharData secondEnemyCharData = new CharData();
                            secondEnemyCharData.CharID = Convert.ToInt32(charDictionary["CharID"]);
                            secondEnemyCharData.Lev = Convert.ToInt32(charDictionary["Level"]);
                            secondEnemyCharData.Pos = Convert.ToInt32(charDictionary["Position"]);

                            tempData.secondEnemyTeam.Add(secondEnemyCharData);

                            charCount += 1;

                            if (charCount == 6) {
                                currPhase = Phase.Normal;
                            }
                            break;
                    }
                }

                return tempData;
            }
        }

        /// <summary>
        /// Parsed asset data; InitCinematic must set it before either team-building method runs.
        /// </summary>
        private CharacterData chrTextData;
        public MELNERIOTeam protagonistTeam;
        public MELNERIOTeam[] antagonistTeam = new MELNERIOTeam[2]; // 0 - first enemy / 1 - second enemy        

        /// <summary>
        /// Parses the asset before Init and builds the teams after it. Time is left paused, and
        /// nothing here resumes it.
        /// </summary>
        public void InitCinematic()
        {
            chrTextData = CharacterData.GetCinematicCharData();
            this.Init();
            CreateProtagonistTeam();
            CreateAntagonistTeams();
            PauseTime();
        }

        private void CreateProtagonistTeam()
        {
            MELNERIOTeam team = new MELNERIOTeam();
            // The ally team is the protagonist; both antagonist teams below use ENEMY_SIDE.
            team.Side = MELNERIOTeamBase.ALLY_SIDE;
            Dictionary<int, Character> characters = new Dictionary<int, Character>();

            // Characters are keyed by their Position, so two entries with the same position make
            // Dictionary.Add throw.
            for (int index = 0; index < chrTextData.playerTeam.Count; index++)
            {
                Character cinematicCharater = null;
                cinematicCharater = new Character(chrTextData.playerTeam[index].CharID, chrTextData.playerTeam[index].Lev, 0, 100, 0, 0, -1, null);
                characters.Add(chrTextData.playerTeam[index].Pos, cinematicCharater);
            }

            // Each entry becomes a DGWCharacter placed in the team at its position key.
            foreach (KeyValuePair<int, Character> kvp in characters) {
                DGWCharacter chr = new DGWCharacter();
                chr.Initialize(kvp.Value, false, 0);
                team.AddCharacterToTeam(chr, kvp.Key);
            }
            protagonistTeam = team;

            // Saves the deck only after every character has been added, so the saved info holds
            // the full starting lineup.
            this.protagonistTeam.SaveOriginalDeckInfo();
        }

        /// <summary>
        /// Builds both enemy teams the same way as the ally team. Slot 0 comes from firstEnemyTeam
        /// and slot 1 from secondEnemyTeam, and each is saved with SaveOriginalDeckInfo after it is
        /// filled.
        /// </summary>
        private void CreateAntagonistTeams()
        {
            MELNERIOTeam team = null;
            Dictionary<int, Character> characters = null;

            team = new MELNERIOTeam();
            team.Side = MELNERIOTeamBase.ENEMY_SIDE;
            characters = new Dictionary<int, Character>();

            for (int index = 0; index < chrTextData.firstEnemyTeam.Count; index++) {
                Character cinematicCharater = null;
                cinematicCharater = new Character(chrTextData.firstEnemyTeam[index].CharID, chrTextData.firstEnemyTeam[index].Lev, 0, 100, 0, 0, -1, null);
                characters.Add(chrTextData.firstEnemyTeam[index].Pos, cinematicCharater);
            }

            foreach (KeyValuePair<int, Character> kvp in characters) {
                DGWCharacter chr = new DGWCharacter();
                chr.Initialize(kvp.Value, false, 0);
                team.AddCharacterToTeam(chr, kvp.Key);
            }
            antagonistTeam[0] = team;

            this.antagonistTeam[0].SaveOriginalDeckInfo();

            team = new MELNERIOTeam();
            team.Side = MELNERIOTeamBase.ENEMY_SIDE;
            characters = new Dictionary<int, Character>();

            for (int index = 0; index < chrTextData.secondEnemyTeam.Count; index++)
            {
                Character cinematicCharater = null;
                cinematicCharater = new Character(chrTextData.secondEnemyTeam[index].CharID, chrTextData.secondEnemyTeam[index].Lev, 0, 100, 0, 0, -1, null);
                characters.Add(chrTextData.secondEnemyTeam[index].Pos, cinematicCharater);
            }

            foreach (KeyValuePair<int, Character> kvp in characters) {
                DGWCharacter chr = new DGWCharacter();
                chr.Initialize(kvp.Value, false, 0);
                team.AddCharacterToTeam(chr, kvp.Key);
            }
            antagonistTeam[1] = team;

            this.antagonistTeam[1].SaveOriginalDeckInfo();
        }

        /// <summary>
        /// Cinematic battles convert nothing to gold.
        /// </summary>
        public override void CalculateAllRoundItemToGold() {
            
        }

        /// <summary>
        /// Deaths grant no gold, drops or item counts in this mode.
        /// </summary>
        public override void OnUnitDeath(DGWAffectData affectData) {
            
        }

        /// <summary>
        /// No event buff applies, so every admin factor is 0.
        /// </summary>
        public override float GetAdminFactor(MELNERIO.BuffData.Factor.Type type, DGWEtcInfo etcInfo) {


            return 0.0f;
        }

        /// <summary>
        /// Enemy teams get no boss flags, sizes or round tags here.
        /// </summary>
        protected override void EnemyTeamCustomSetting(MELNERIOTeam enemyTeam) {
            
        }
    }
}

/*
 * Fills a boss alert's name label and texture from a character table row, using two public UI
 * references.
 */
using UnityEngine;
using MELNERIO;

namespace MELNERIO
{
    public class InGameBossAlert : MonoBehaviour
    {
        public UILabel BossName;
        public UITexture BossTexutre;

        public void SetBossData(BaseData.Character tableData) 
        {
            BossName.text = tableData.GetHeroName;            
            BossTexutre.mainTexture = Util.GetCharacterTexture(tableData.ImageName);
        }

    }
}    

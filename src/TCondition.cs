/*
 * Filters a character list in place; the ally filter removes every character whose Side differs
 * from the character it was created for.
 */
using System.Collections.Generic;

namespace MELNERIO
{
    public abstract class TCondition {
        public abstract void FilterList(List<DGWCharacter> listChar);
    }

    public class TCond_Ally : TCondition
    {
        DGWCharacter selfChar;

        public static TCondition GetChecker(DGWCharacter chr)
        {
            return new TCond_Ally(){selfChar = chr};
        } 
        public override void FilterList(List<DGWCharacter> listChar)
        { 
            // j advances only when an item is kept, because RemoveAt shifts later items down into
            // slot j.
            for ( int j =0;  j <  listChar.Count; ) 
            {
                if (listChar[j].Side != selfChar.Side)
                {
                    listChar.RemoveAt(j);
                }
                else
                    ++j;
            }
        }
    }
}

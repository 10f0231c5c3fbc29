/*
 * Holds one shared debug-menu state: a root category created along with the manager, and a current
 * category that navigation moves between. CurrentCategory starts out null, so callers should call
 * Reset before reading it.
 */
using UnityEngine;

namespace aldetor.cheats 
{
    public class CheatManager 
    {
        private static CheatManager instance;
        private CheatCategory rootCategory;
        private CheatCategory currentCategory;
        private CheatManager() 
        {
            rootCategory = new CheatCategory("ROOT");
        }

        public static CheatManager Instance 
        {
            get 
            {
                if (instance == null) 
                {
                    instance = new CheatManager();
                }
                return instance;
            }
        }

        public CheatCategory Root 
        {
            get { return rootCategory; }
        }

        public CheatCategory CurrentCategory
        {
            get { return currentCategory; }
        }

        public void Reset()
        {
            currentCategory = rootCategory;
        }

        //Directory stuff
        public void ChooseCategory(CheatCategory _category)
        {
            // Any category is stored as given, with no check, including null or one not reachable
            // from Root.
            currentCategory = _category;
        }
    }
}

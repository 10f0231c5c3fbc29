/*
 * Builds a tree of cheat menu entries. Each node has a name, an optional description, child nodes
 * and up to four delegate slots, one for each signature. AddCategory creates a child and sets its
 * parent link, so a menu can move down into children and back up through Parent. The WithFn
 * overloads fill the slots, the Has and Is properties tell callers which slot is set, and the
 * matching Call overload runs it and returns a result string for display.
 */
using System;
using System.Collections.Generic;


namespace aldetor.cheats
{
    public class CheatCategory
    {
        // Public Properties

        public string Name { get { return this.name; } }

        /// <summary>
        /// Gives the number of digits needed to number the children: 9 children give 1 and 10 give
        /// 2. The value stays at 2 for 100 or more.
        /// </summary>
        public int NumDigits
        {
            get
            {
                if (this.childs.Count < 10)
                    return 1;

                return 2;
            }
        }

        public int EntryCount { get { return this.childs.Count; } }
        public CheatCategory Parent { get { return this.parentCategory; } }

        public void SetParentCategory(CheatCategory _parent)
        {
            this.parentCategory = _parent;
        }

        public bool HasDescription { get { return this.description != null; } }
        public string Description { get { return this.description; } }

        /// <summary>
        /// Each WithFn overload fills its own field, so a node can carry several delegates at once.
        /// This property is true if any one of them is set.
        /// </summary>
        public bool HasFunction { get { return this.paramFn != null || this.fn != null || this.boolFn != null || this.hexParamFn != null; } }
        public bool IsVoidFunction { get { return this.fn != null; } }
        public bool IsBoolFunction { get { return this.boolFn != null; } }
        public bool HasParameter { get { return this.paramFn != null; } }
        public bool HasHexParameter { get { return this.hexParamFn != null; } }

        /// <summary>
        /// The new child is appended to the end, so its index in GetEntry equals the number of
        /// children that existed before the call.
        /// </summary>
        public CheatCategory AddCategory(string _name)
        {
            CheatCategory cat = new CheatCategory(_name);
            cat.SetParentCategory(this);
            this.childs.Add(cat);

            return cat;
        }

        /// <summary>
        /// Returns this so calls can be chained, as in
        /// AddCategory(name).WithDescription(text).WithFn(fn). WithFn returns void, so it has to
        /// come last in such a chain.
        /// </summary>
        public CheatCategory WithDescription(string _description)
        {
            this.description = _description;
            return this;
        }

        public void WithFn(CheatDelegate _fn)
        {
            this.fn = _fn;
        }

        public void WithFn(CheatBoolDelegate _fn)
        {
            this.boolFn = _fn;
        }

        public void WithFn(CheatParamDelegate _fn)
        {
            this.paramFn = _fn;
        }

        public void WithFn(CheatHexParamDelegate _fn)
        {
            this.hexParamFn = _fn;
        }

        /// <summary>
        /// Returns false when no getter has been assigned.
        /// </summary>
        public bool GetBool()
        {
            if (this.boolGetter != null)
                return this.boolGetter();

            return false;
        }

        /// <summary>
        /// Each Call overload invokes its delegate without a null check. Callers must first test
        /// the matching IsBoolFunction, HasParameter, HasHexParameter or IsVoidFunction property,
        /// because an unset delegate throws NullReferenceException.
        /// </summary>
        public string Call(bool _val)
        {
            return this.boolFn(_val);
        }

        public string Call(int _value)
        {
            return this.paramFn(_value);
        }

        public string Call(string _text)
        {
            return this.hexParamFn(_text);
        }
        
        public string Call()
        {
            return this.fn();
        }

        /// <summary>
        /// An out-of-range index, including a negative one, returns null instead of throwing.
        /// </summary>
        public CheatCategory GetEntry(int _idx)
        {
            if (_idx >= 0 && _idx < this.childs.Count)
                return this.childs[_idx];

            return null;
        }

        // Private Member 
        private string name;
        private CheatParamDelegate paramFn;
        private CheatHexParamDelegate hexParamFn;
        private CheatDelegate fn;
        private CheatBoolDelegate boolFn;
        private CheatBoolGetter boolGetter;

        private CheatCategory parentCategory;

        private string description;
        /// <summary>
        /// Children are kept in insertion order, and that order is what GetEntry indexes.
        /// </summary>
        private readonly List<CheatCategory> childs = new List<CheatCategory>();

        public CheatCategory(string _name)
        {
            this.name = _name;
        }
        
        // Delegates

        public delegate string CheatParamDelegate(int _val);
        public delegate string CheatHexParamDelegate(string _val);
        public delegate string CheatDelegate();
        public delegate bool CheatBoolGetter();
        public delegate string CheatBoolDelegate(bool _val);
    }
}

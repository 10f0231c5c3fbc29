/*
 * A serializable list of LocalizableText components built on GenericList.
 */
using System;
using aldetor.datatypes;

namespace aldetor.ui
{
    [Serializable]
    public class LocalizableTextList : GenericList<LocalizableText>
    {

    }
}

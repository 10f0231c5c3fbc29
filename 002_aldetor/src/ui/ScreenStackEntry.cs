/*
 * One stack record: the live screen instance and the data it was pushed with.
 */
using System;

namespace aldetor.ui
{
    public class ScreenStackEntry
    {
        public IScreen screen;
        public object serializedData;
        public object config;
        public Action backButtonCallback;
    }
}

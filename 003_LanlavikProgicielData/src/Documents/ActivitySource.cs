/*
 * Holds the type and target that every Activity it creates passes to StartOperation, so all its
 * activities are reported under that pair.
 */
using System;

namespace Lanlavik.Progiciel.Data.Documents
{
    internal class ActivitySource
    {
        private readonly string _type;
        private readonly string _target;

        public ActivitySource(string type, string target)
        {
            _type = type;
            _target = target;
        }

        public string Type => _type;
        public string Target => _target;

        public Activity NewActivity(string activityName)
        {
            return new Activity(this, activityName);
        }
    }
}

// Stand-in for NaughtyAttributes: the inspector attributes and enums the game's fields carry.
// They only decorate fields; nothing reads them outside the Unity editor.
using System;

namespace NaughtyAttributes {
    public enum EInfoBoxType {
        Normal,
        Warning,
        Error,
    }

    public enum EColor {
        Clear,
        White,
        Black,
        Gray,
    }

    public enum EConditionOperator {
        And,
        Or,
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
    public class ShowIfAttribute : Attribute {
        /// <summary>
        /// The condition is ignored here; NaughtyAttributes stores it for its inspector.
        /// </summary>
        public ShowIfAttribute(string condition) {
        }

        public ShowIfAttribute(EConditionOperator conditionOperator, params string[] conditions) {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class InfoBoxAttribute : Attribute {
        /// <summary>
        /// Text and type are dropped here; NaughtyAttributes keeps them.
        /// </summary>
        public InfoBoxAttribute(string text, EInfoBoxType type = EInfoBoxType.Normal) {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class HorizontalLineAttribute : Attribute {
        public HorizontalLineAttribute(float height = 2f, EColor color = EColor.Gray) {
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class AllowNestingAttribute : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class ExpandableAttribute : Attribute {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class SceneAttribute : Attribute {
    }
}

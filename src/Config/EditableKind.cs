/*
 * Three serializable edit policies, valued 0 to 2 in declared order.
 */
namespace CoreKit.Config
{
    [System.Serializable]
    public enum EditableKind
    {
        Never,
        Always,
        Once
    }
}

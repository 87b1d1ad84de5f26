// 动物状态（名称即动画与声音的 key）
public enum PlayerState
{
    /// <summary>
    /// None comes first, so it is the default (zero) value.
    /// </summary>
    None,
    Idle,
    Walk,
    Run,
    Pay,
    Angry,
    Eat,
    Jump,
}

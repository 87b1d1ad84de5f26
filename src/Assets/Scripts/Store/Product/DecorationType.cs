// 小屋装饰类型（名称即商店 key 的 "PR_" 之后的部分）
public enum DecorationType {
    unknown,
    Bosk,
    Fountain,
    Lamp,
    Rail,
}

// 动物种类（名称即 AnimalTemplate 的 key）
public enum EntityType
{
    Dog,
    Cat,
    Bunny,
    Raccon,
    Monkey,
    Tortoise,
    Tuhao,
}

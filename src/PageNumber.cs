/// <summary>
/// The game's pages: the town and the nine stalls. MainScene and Main are one page.
/// </summary>
public enum PageNumber
{
    None = -1,
    MainScene = 0,
    Main = MainScene,
    P001 = 1,
    P002 = 2,
    P003 = 3,
    P004 = 4,
    P005 = 5,
    P006 = 6,
    P007 = 7,
    P008 = 8,
    P009 = 9,
}

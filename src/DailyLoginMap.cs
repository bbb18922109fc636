/// <summary>
/// One day of the login reward cycle as JSON gives it. It is in the global namespace because its
/// two users import different namespaces (DailyLogin.cs: Assets.Scripts.Bean;
/// UpgradeDatabase.cs: Assets.Scripts.Data.BeanMap).
/// </summary>
public class DailyLoginMap
{
    public int id;
    public int ItemID;
    public string ItemName;
    public int ItemNum;
}

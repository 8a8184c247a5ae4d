/// <summary>
/// Login state kept for the whole run. Scripts is true once the login answer was "0".
/// </summary>
public class HasApi : GameManager
{
    private static HasApi instance;
    public static new HasApi Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new HasApi();
            }
            return instance;
        }
    }

    //是否已登录
    public bool Scripts;
}

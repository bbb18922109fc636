/*
 * Shortens numbers of 1000 or more to thousands with a k suffix; strings that are not integers
 * pass through unchanged.
 */
namespace Assets.Scripts.Utils{
    class StringUtil{

        public static string ProcessNumOver3(string numstr)
        {
            int num;
            if (int.TryParse(numstr, out num))
            {
                return ProcessNumOver3(num);
            }
            return numstr;

        }

        public static string ProcessNumOver3(int num)
        {
            if(num >= 1000)
            {
                // 1500 gives "1.5k".
                return num * 1.0f / 1000 + "k";
            }
            else
            {
                return num+string.Empty;
            }
        }
    }
}

/*
 * Maps the four banner colors to lowercase name strings through two switches, one giving general
 * names and one giving skin names.
 */
namespace Quavetro.Game
{
    public class Banner
    {
        /// <summary>
        /// Red to Violet are numbered 0 to 3, so Count equals the number of real colors; Undefined
        /// sits outside that range at -1.
        /// </summary>
        public enum Color
        {
            Undefined = -1,
            Red = 0, 
            Green = 1,
            Blue = 2,
            Violet = 3,
            Count = 4,
        }

        public static string GetName(Color theColor)
        {
            switch(theColor)
            {
                case Color.Blue:
                    {
                        return "blue";
                    } 
                case Color.Violet:
                    {
                        return "fiolet";
                    }
                case Color.Green:
                    {
                        return "green";
                    }
                case Color.Red:
                    {
                        return "red";
                    }
            }

            // Undefined, Count and any other value fall through to an empty string.
            return string.Empty;
        }

        public static string GetSkinName(Color theColor)
        {
            switch (theColor)
            {
                case Color.Blue:
                    {
                        return "blue";
                    }
                case Color.Violet:
                    {
                        // This is the only case where the skin name differs from GetName: it is
                        // "fiolete" here and "fiolet" there.
                        return "fiolete";
                    }
                case Color.Green:
                    {
                        return "green";
                    }
                case Color.Red:
                    {
                        return "red";
                    }
            }

            return string.Empty;
        }
    }
}

namespace MainMenu
{
    internal static class RequirementLevelAssigner
    {
        /// <summary>
        /// Expects at least seven cars. Skin 0 needs no level, and each later skin needs five more
        /// levels than the one before: 5, 10, 15. Extra colour variants get increasing requirements
        /// across all cars.
        /// </summary>
        public static void Assign(CarInfo[] cars)
        {
            var penality = 0.5f;
            byte skinLevel = 5;
            // Goes through skins 0 to 3, and for each skin through the seven cars.
            for(int s = 0; s <= 3; ++s) {
                var data = new Data[7];
                for(int i = 0; i < 7; ++i) {
                    var car = cars[i];
                    if(s < car.skins.Length) {
                        var skin = car.skins[s];
                        data[i] = new Data(skin.colorVariants.Length);
                        skin.requirementLevel = data[i].requirementLevel;
                        if(s > 0) {
                            skin.requirementLevel.skin = (byte)(skinLevel * s);
                        }
                    }
                }
                // Loops over variant number first, so each car's variant 1 is cheaper than any
                // car's variant 2.
                for(int cv = 1; cv < 10; ++cv) {
                    for(int i = 0; i < 7; ++i) {
                        var d = data[i];
                        if(d != null && cv < d.colorVariants) {
                            // The cast truncates, so requirements run 0, 1, 1, 2, 2, and so on,
                            // shared across all cars and skins. Variant 0 always stays at zero.
                            d.requirementLevel.colorVariants[cv] = (byte)penality;
                            penality += 0.5f;
                        }
                    }
                }
            }
        }

        public class Data
        {
            public Skin.RequirementLevel requirementLevel;
            public int colorVariants;

            public Data(int colorVariants)
            {
                requirementLevel = new Skin.RequirementLevel(colorVariants);
                this.colorVariants = colorVariants;
            }
        }
    }
}

/*
 * Assigns level requirements to every car's skins and color variants. Skin n requires n times
 * skinEveryLevel. Color variants after the first are numbered globally: within each skin index,
 * levels are handed out by color index across all cars, each one step higher than the last, and
 * the counter carries over into the next skin index.
 */
namespace MainMenu
{
    internal static class RequirementLevelAssigner
    {
        public static void Assign(CarInfo[] cars)
        {
            var penality = Engine.Progress.customisationEveryLevel;
            for(int skinId = 0; skinId < Engine.maxSkin; ++skinId) {
                // Entries stay null for cars that have fewer skins than skinId, and the color loop
                // below skips them.
                var data = new Data[Engine.carsAmount];
                for(int i = 0; i < Engine.carsAmount; ++i) {
                    var car = cars[i];
                    if(skinId < car.skins.Length) {
                        var skin = car.skins[skinId];
                        // The skin and this Data share one RequirementLevel, so writes made
                        // through the data reach the skin.
                        data[i] = new Data(skin.colorVariants.Length);
                        skin.requirementLevel = data[i].requirementLevel;
                        if(skinId > 0) {
                            skin.requirementLevel.skin = (byte)(Engine.Progress.skinEveryLevel * skinId);
                        }
                    }
                }
                for(int colorId = 1; colorId < Engine.maxColorVariants; ++colorId) {
                    for(int i = 0; i < Engine.carsAmount; ++i) {
                        var carData = data[i];
                        if(carData != null && colorId < carData.colorVariants) {
                            // Example with a step of 2 and two cars of 3 colors each: color 1 gets
                            // 2 and 4, color 2 gets 6 and 8, and skin index 1 then starts at 10.
                            carData.requirementLevel.colorVariants[colorId] = (byte)penality;
                            penality += Engine.Progress.customisationEveryLevel;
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

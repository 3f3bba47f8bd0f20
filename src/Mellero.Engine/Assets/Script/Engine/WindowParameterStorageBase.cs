/*
 * Base for stores of menu window positions and sizes. A subclass gives the path and calls Read and
 * Write, which go through the shared XML streamer. Read substitutes the built-in layout from
 * CreateDefault whenever the file is missing, broken or holds an invalid value. It keeps the
 * streamer's result code, so the caller still learns what happened.
 */
namespace Mellero.Engine {
    public abstract class WindowParameterStorageBase {
        protected WindowParameters windowParameters;
        private WindowParameterXmlFileStreamer streamer;

        internal WindowParameterStorageBase(WindowParameterXmlFileStreamer streamer) {
            this.streamer = streamer;
        }

        internal abstract WindowParameters GetWindowParamters();
        internal abstract void Write(WindowParameters windowParameters);

        // 読めないとき、足りない値があるときは既定の配置を使う
        protected WindowParameterReadResult Read(string path) {
            var result = streamer.Read(path);
            // || short-circuits, so HasInvalidParameter runs only after SUCCESS; the streamer's
            // failure results carry null parameters.
            if (result.Result != WindowParameterReadResult.ReadResult.SUCCESS || result.WindowParameters.HasInvalidParameter()) {
                // A file that reads but fails the check still reports SUCCESS, paired with the
                // defaults.
                return new WindowParameterReadResult(CreateDefault(), result.Result);
            }
            return result;
        }

        protected void Write(string path, WindowParameters windowParameters) {
            streamer.Write(path, windowParameters);
        }

        // 960x540 の画面での既定の配置 (位置はウインドウの中心)
        internal static WindowParameters CreateDefault() {
            // Builds a new object on each call, so a caller's changes to one default never reach
            // later ones.
            return new WindowParameters() {
                MenuWindowParameter = new WindowParameter(120, 200, 200, 320),
                FirstWindowParameter = new WindowParameter(380, 250, 300, 400),
                SecondWindowParameter = new WindowParameter(600, 250, 300, 400),
                ThirdWindowParameter = new WindowParameter(800, 250, 280, 400),
                ConfigWindowParameter = new WindowParameter(480, 270, 480, 360),
                SaveWindowParameter = new WindowParameter(640, 270, 420, 460),
                AskWindowParameter = new WindowParameter(480, 270, 320, 160),
                ItemNumWindowParameter = new WindowParameter(380, 490, 300, 60),
                SkillPreviewWindowParameter = new WindowParameter(700, 250, 300, 400),
                SkillDescriptionWindowParameter = new WindowParameter(480, 500, 900, 60),
                EquipmentPreviewWindowParameter = new WindowParameter(700, 250, 300, 400),
                StatusWindowParameter = new WindowParameter(820, 250, 260, 400),
                SimpleExplanationWindowParameter = new MovingWindowParameter(480, 600, 480, 500, 900, 60),
                CharacterBustUpDrawer = new MovingWindowParameter(1100, 300, 860, 300, 200, 400),
                CloseImageParameter = new MovingImageParameter(1000, 20, 920, 20),
                SideInputParameter = new MovingImageParameter(480, 600, 480, 520)
            };
        }
    }
}

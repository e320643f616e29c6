// Stands in for the ink compiler (Ink.Compiler), handing on to the inkjs compiler.
using Jint.Runtime;

namespace Ink
{
    public class Compiler
    {
        readonly string inkSource;

        public Compiler(string inkSource)
        {
            this.inkSource = inkSource;
        }

        // Throws with the compiler's error messages when the source does not compile.
        public Runtime.Story Compile()
        {
            var js = new Runtime.InkJs();
            try
            {
                return new Runtime.Story(js, js.Call("compile", inkSource));
            }
            catch (JavaScriptException e)
            {
                throw new System.Exception("ink compilation failed:\n" + e.Message);
            }
        }
    }
}

/*
 * Runs the HardwearInfoTools and TransparentWindow scripts outside the engine by invoking their
 * message methods through reflection and printing the state they leave behind. Run fills the
 * script's Text, Image and GameObject fields with new objects before any message is sent. Main
 * then reads those same fields back, and separately checks whether a marked source pixel reaches
 * the destination texture after OnRenderImage.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace UnityHost
{
    /// <summary>
    /// Does the engine's part for the two Unity scripts: creates the components, wires their fields,
    /// sends Start, Update frame by frame, OnRenderImage once and OnDestroy, and prints what the
    /// scripts set.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// These flags let Send and the m_Material lookup reach private members as well as public
        /// ones.
        /// </summary>
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        public static void Main()
        {
            var tools = Run(frames: 70, frameTime: 0.1f);
            foreach (var field in typeof(HardwearInfoTools).GetFields().Where(f => f.FieldType == typeof(Text) || f.FieldType == typeof(Image)))
            {
                object value = field.GetValue(tools);
                // Only Text and Image fields pass the filter above, so a field that is not Text is
                // cast to Image. A fill amount prints with up to three decimals; for example,
                // 0.33333 prints as 0.333.
                Console.WriteLine($"{field.Name}: {(value as Text)?.text ?? ((Image)value).fillAmount.ToString("0.###")}");
            }
            // Outfits are looked up by field name, so renaming one of these three fields in
            // HardwearInfoTools makes GetField return null here.
            Console.WriteLine("Active outfit: " + string.Join(", ", new[] { "BiJiNi", "TankTop", "Optimized" }
                .Where(name => ((GameObject)typeof(HardwearInfoTools).GetField(name).GetValue(tools)).activeSelf)));

            var window = new TransparentWindow();
            typeof(TransparentWindow).GetField("m_Material", Members).SetValue(window, new Material());
            var from = new RenderTexture(4, 4, 24);
            // Marks one source pixel so that the check below can tell whether the blit copied it;
            // "empty" means the destination's first pixel is not 255.
            from.Pixels[0] = 255;
            var to = new RenderTexture(4, 4, 24);
            Send(window, "OnRenderImage", from, to);
            Console.WriteLine("OnRenderImage: frame blitted " + (to.Pixels[0] == 255 ? "through the material" : "empty"));
        }

        /// <summary>Creates and wires HardwearInfoTools, as a scene does (the Optimized outfit shown at first), then runs it.</summary>
        public static HardwearInfoTools Run(int frames, float frameTime)
        {
            var tools = new HardwearInfoTools();
            foreach (var field in typeof(HardwearInfoTools).GetFields())
            {
                if (field.FieldType == typeof(Text))
                    field.SetValue(tools, new Text());
                else if (field.FieldType == typeof(Image))
                    field.SetValue(tools, new Image());
                else if (field.FieldType == typeof(GameObject))
                {
                    var outfit = new GameObject();
                    // Only the field named Optimized starts active; every other GameObject field
                    // starts inactive.
                    outfit.SetActive(field.Name == "Optimized");
                    field.SetValue(tools, outfit);
                }
            }

            Send(tools, "Start");
            for (int frame = 0; frame < frames; frame++)
            {
                // Set before every Update so the script sees a fixed step; 70 frames of 0.1 s
                // stand for 7 seconds.
                Time.deltaTime = frameTime;
                Send(tools, "Update");
            }
            Send(tools, "OnDestroy");
            return tools;
        }

        private static void Send(object component, string message, params object[] arguments)
        {
            // GetMethod gives null, and Invoke then throws, if the component has no such method.
            // Arguments are passed by position, so OnRenderImage gets the source and then the
            // destination.
            component.GetType().GetMethod(message, Members).Invoke(component, arguments);
        }
    }
}

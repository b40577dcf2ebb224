// Stand-in for the Windows Phone SDK's XAML markup compiler. For each XAML file with an x:Class it
// generates the partial class: an internal field for each x:Name outside templates, typed by its
// element, and InitializeComponent, which loads the XAML and then looks the fields up by name.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace WindowsPhone.Markup
{
    [Generator]
    public class XamlGenerator : IIncrementalGenerator
    {
        const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        static readonly XNamespace Xaml = "http://schemas.microsoft.com/winfx/2006/xaml";

        public void Initialize(IncrementalGeneratorInitializationContext context)
        {
            var files = context.AdditionalTextsProvider.Where(file => file.Path.EndsWith(".xaml"));
            context.RegisterSourceOutput(files.Combine(context.CompilationProvider), (output, pair) =>
            {
                string text = pair.Left.GetText(output.CancellationToken)?.ToString();
                string source = text == null ? null : Generate(XDocument.Parse(text).Root, Path.GetFileName(pair.Left.Path), pair.Right);
                if (source != null)
                {
                    output.AddSource(Path.GetFileNameWithoutExtension(pair.Left.Path) + ".g.cs", SourceText.From(source, Encoding.UTF8));
                }
            });
        }

        static string Generate(XElement root, string file, Compilation compilation)
        {
            string fullName = (string)root.Attribute(Xaml + "Class");
            if (fullName == null)
            {
                return null;
            }
            int dot = fullName.LastIndexOf('.');
            List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
            foreach (XElement element in root.Descendants())
            {
                // Only x:Name is read here, whereas the SDK's markup compiler also makes fields
                // for a plain Name attribute.
                string name = (string)element.Attribute(Xaml + "Name");
                if (name != null && !element.Ancestors().Any(a => a.Name.LocalName == "DataTemplate"))
                {
                    fields.Add(new KeyValuePair<string, string>(name, TypeOf(element.Name, compilation)));
                }
            }

            StringBuilder code = new StringBuilder();
            code.AppendLine("namespace " + fullName.Substring(0, dot));
            code.AppendLine("{");
            code.AppendLine("    partial class " + fullName.Substring(dot + 1));
            code.AppendLine("    {");
            foreach (var field in fields)
            {
                code.AppendLine("        internal " + field.Value + " " + field.Key + ";");
            }
            code.AppendLine("        private bool _contentLoaded;");
            code.AppendLine("        public void InitializeComponent()");
            code.AppendLine("        {");
            code.AppendLine("            if (_contentLoaded) return;");
            code.AppendLine("            _contentLoaded = true;");
            // The component URI holds just the file name, so any folders are dropped, whereas the
            // SDK compiler uses the XAML file's path within the project.
            code.AppendLine("            global::System.Windows.Application.LoadComponent(this, new global::System.Uri(\"/" + compilation.AssemblyName + ";component/" + file + "\", global::System.UriKind.Relative));");
            foreach (var field in fields)
            {
                code.AppendLine("            this." + field.Key + " = (" + field.Value + ")this.FindName(\"" + field.Key + "\");");
            }
            code.AppendLine("        }");
            code.AppendLine("    }");
            code.AppendLine("}");
            return code.ToString();
        }

        // Default namespace: System.Windows.Controls, then System.Windows; clr-namespace:N gives N.
        static string TypeOf(XName name, Compilation compilation)
        {
            // Only the presentation namespace and clr-namespace URIs are mapped here, whereas the
            // SDK compiler also resolves namespaces that assemblies declare with
            // XmlnsDefinitionAttribute.
            string[] namespaces = name.NamespaceName == Presentation
                ? new[] { "System.Windows.Controls", "System.Windows" }
                : new[] { name.NamespaceName.Substring("clr-namespace:".Length).Split(';')[0] };
            string found = namespaces.Select(n => n + "." + name.LocalName).FirstOrDefault(n => compilation.GetTypeByMetadataName(n) != null);
            return "global::" + (found ?? namespaces[0] + "." + name.LocalName);
        }
    }
}

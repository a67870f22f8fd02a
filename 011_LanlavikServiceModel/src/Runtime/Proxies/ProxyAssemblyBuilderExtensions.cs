/*
 * Turns a loaded contract assembly into a compiled proxy assembly with Roslyn. GenerateCodeBase
 * walks the source assembly's types and hands each non-generic one carrying an attribute named
 * ServiceContractAttribute to ContractsAndServicesExplorer.Instance.GenerateProxyType. It groups
 * the results by namespace and copies assembly-level attributes onto the compilation unit.
 * AsProxyAssembly may write that tree as C# source. CompileAssemblyWithRoslyn then gathers
 * references by walking the source assembly's references recursively, applying substitutions and
 * version overrides, emits a DLL into memory and loads it. Syntax nodes are immutable, so every
 * step returns a new node that the caller must keep.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Lanlavik.Diagnostics;
using Lanlavik.ServiceModel.Configuration;
using Lanlavik.ServiceModel.Runtime.Proxies;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Emit;

namespace Lanlavik.ServiceModel.Runtime.Proxies
{
    internal static class ProxyAssemblyBuilderExtensions
    {
        // Get Proxy Class from contract assembly using ProxyGenerator singleton
        /// <summary>
        /// Retourne un assembly de proxy a partir de celui passé en paramètre
        /// </summary>
        /// <param name="assemblySource"></param>
        /// <param name="generateSourceFile"></param>
        /// <param name="generateInMemory"></param>
        /// <returns></returns>
        public static Assembly AsProxyAssembly(this Assembly assemblySource, bool generateSourceFile = false, bool generateInMemory = true)
        {
            // The syntax tree is built once, and that same tree is both written as source and
            // compiled, so the file matches what was compiled.
            CompilationUnitSyntax codeBase = GenerateCodeBase(assemblySource);
            // WriteCodeToFile
            if (generateSourceFile)
            {
                WriteCodeToFile(codeBase, GetAssemblyCodeFileName(assemblySource));
            }
            // Compile current assembly
            return CompileAssembly(codeBase, assemblySource, generateInMemory);
        }
        private static void WriteCodeToFile(CompilationUnitSyntax codeBase, string file)
        {
            WriteCodeToWriter(codeBase, new StreamWriter(file, false));
        }

        private static void WriteCodeToWriter(CompilationUnitSyntax codeBase, TextWriter textWriter)
        {
            using (var Out = new IndentedTextWriter(textWriter, "\t"))
            {
                Out.Write(WriteCodeToString(codeBase));
                Out.Close();
            }
        }
        private static string WriteCodeToString(CompilationUnitSyntax codeBase)
        {
            // NormalizeWhitespace is needed because nodes built with SyntaxFactory carry no
            // trivia; without it keywords and identifiers would run together in the text.
            var code = codeBase.NormalizeWhitespace().ToFullString();

            return code;
        }

        // Est ce que le type donné est celui d'un contrat de service ?
        private static bool IsServiceContractClass(Type t)
        {
            var ct = t.GetCustomAttributes();
            foreach (Attribute a in ct)
            {
                // Only the simple type name is compared, so an attribute named
                // ServiceContractAttribute from any namespace or assembly counts, while attribute
                // classes with any other name do not.
                if (a.GetType().Name == "ServiceContractAttribute") return true;
            }
            return false;
        }


        // Permet de récupérer les assemblies référencées
        private static void GetReferencedAssemblies(Assembly assemblySource, List<string> assemblyList)
        {

            // CodeBase is a file URI; LocalPath turns it into a file system path whose directory
            // serves as the fallback probe location below.
            string assemblySourceName = new Uri(assemblySource.CodeBase).LocalPath;

            foreach (AssemblyName assemblyName in assemblySource.GetReferencedAssemblies())
            {
                if ( assemblyName.FullName.StartsWith("System.Net.Http,", StringComparison.OrdinalIgnoreCase)
                    || assemblyName.FullName.StartsWith("System.IO.Compression", StringComparison.OrdinalIgnoreCase))
                {
                    assemblyName.Version = new Version("4.0.0.0");
                }

                bool substitutionFound = false;
                List<AssemblyName> assembliesToLoad = new List<AssemblyName>();
                //on vérifie que l'assembly ne soit pas une assembly "susbstitution"
                //(Hubscribe new model mapping)
                Assembly objRef = null;
                // Loading is tried by full name first, then as Name.dll beside the source
                // assembly. If both fail, objRef stays null, no substitution is checked and the
                // original name is passed on unchanged.
                try
                {
                    objRef = Assembly.Load(assemblyName.FullName);
                }
                catch
                {
                    try
                    {
                        objRef = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(assemblySourceName), assemblyName.Name + ".dll"));
                    }
                    catch
                    {
                    }
                }

                if (objRef != null)
                {
                    foreach (Attribute att in objRef.GetCustomAttributes())
                    {
                        // A referenced assembly marked with this attribute, matched by full type
                        // name through reflection, is replaced by the assembly named in its
                        // AssemblyStringToSubstitute property. Several such attributes add several
                        // replacements, and the marked assembly itself is dropped.
                        if (att.GetType().FullName == "Lanlavik.ServiceModel.AssemblySubstitutionAttribute")
                        {
                            string assemblyStringToSubstitute = att.GetType().GetProperty("AssemblyStringToSubstitute")
                                .GetValue(att) as string;
                            assembliesToLoad.Add(new AssemblyName(assemblyStringToSubstitute));
                            substitutionFound = true;
                        }
                    }
                }
                if (!substitutionFound)
                {
                    assembliesToLoad.Add(assemblyName);
                }
                // The two overloads recurse into each other: this one decides which names to load,
                // and the other resolves them to paths and descends into each newly found
                // assembly.
                GetReferencedAssemblies(assemblySourceName, assembliesToLoad, assemblyList);
            }
        }


        private static void GetReferencedAssemblies(string assemblySourcePath, List<AssemblyName> assembliesToLoad, List<string> assemblyList)
        {
            foreach (AssemblyName assemblyName in assembliesToLoad)
            {
                Assembly objRef = null;
                try
                {
                    objRef = Assembly.Load(assemblyName.FullName);
                }
                catch
                {
                    try
                    {
                        objRef = Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(assemblySourcePath), assemblyName.Name + ".dll"));
                    }
                    catch
                    {
                    }
                }

                if (objRef != null)
                {
                    string referenced = new Uri(objRef.CodeBase).LocalPath;
                    // The path is recorded before recursing, so an assembly met again through
                    // another or a cyclic reference is neither added twice nor walked again, which
                    // ends the recursion.
                    if (!assemblyList.Contains(referenced))
                    {
                        assemblyList.Add(referenced);
                        GetReferencedAssemblies(objRef, assemblyList);
                    }
                }
            }
        }

        // Compile un assemby a partir du code du proxy
        private static Assembly CompileAssembly(CompilationUnitSyntax codeBase, Assembly assemblySource, bool generateInMemory)
        {
            return CompileAssemblyWithRoslyn(codeBase, assemblySource, generateInMemory);
        }

        private static Assembly CompileAssemblyWithRoslyn(CompilationUnitSyntax codeBase, Assembly assemblySource, bool generateInMemory)
        {
            string basePath = new Uri(assemblySource.CodeBase).LocalPath;

            // For a source assembly named Contracts this gives Contracts_Proxy, used as the module
            // name, the assembly name and, when written to disk, the file name.
            var assemblyFullName = assemblySource.GetName().Name + "_Proxy";

            CSharpCompilationOptions compilationOptions = new CSharpCompilationOptions(
                OutputKind.DynamicallyLinkedLibrary,
                optimizationLevel: OptimizationLevel.Release).WithModuleName(assemblyFullName);

            IList<MetadataReference> references = new List<MetadataReference>();
            // The source assembly is referenced directly; the walk below only adds what it
            // references, directly or transitively.
            references.Add(MetadataReference.CreateFromFile(basePath));

            List<string> assemblylist = new List<string>();
            GetReferencedAssemblies(assemblySource, assemblylist);

            foreach (string pathAssembly in assemblylist)
            {
                references.Add(MetadataReference.CreateFromFile(pathAssembly));
            }

            var iwAssemblyFilePath = new Uri(Assembly.GetExecutingAssembly().CodeBase).LocalPath;
            var iwAssemblyFile = new FileInfo(iwAssemblyFilePath);

            MetadataReference mdRefToRemove = null;

            // Any reference whose display path contains the running assembly's file name, compared
            // case-insensitively, is taken out and replaced by the file at the running assembly's
            // own path. Only the first match is removed because of the break.
            foreach (var mdRef in references)
            {
                var mdRefName = mdRef.Display;

                if (mdRefName == null) continue;

                if (mdRefName.ToUpperInvariant().Contains(iwAssemblyFile.Name.ToUpperInvariant()))
                {
                    mdRefToRemove = mdRef;
                    break;
                }
            }

            if (mdRefToRemove != null)
            {
                references.Remove(mdRefToRemove);
            }

            references.Add(MetadataReference.CreateFromFile(iwAssemblyFilePath));
            // Each of these is added only if its DLL exists in the current directory or beside the
            // running assembly, and no reference with that file name is already present.
            AddReferencedAssemblyToMetadataReference(references, "ZALNETRO.ServiceModel", iwAssemblyFile.DirectoryName);
            AddReferencedAssemblyToMetadataReference(references, "ZALNETRO.ServiceModel.MWC", iwAssemblyFile.DirectoryName);
            AddReferencedAssemblyToMetadataReference(references, "ZALNETRO.ServiceModel.Framework", iwAssemblyFile.DirectoryName);

            CSharpCompilation cc = CSharpCompilation.Create(
                 assemblyName: assemblyFullName,
                 syntaxTrees: new[] { codeBase.SyntaxTree },
                 references: references,
                 options: compilationOptions);



            using (MemoryStream ms = new MemoryStream())
            {
                EmitResult er = cc.Emit(ms);

                if (!er.Success)
                {
                    // Warnings promoted to errors are counted and listed in the message alongside
                    // real errors.
                    IEnumerable<Diagnostic> failures = er.Diagnostics.Where(diagnostic => diagnostic.IsWarningAsError || diagnostic.Severity == DiagnosticSeverity.Error);

                    bool exceptionOnCompile = true;

                    string exceptionMessage = string.Format(CultureInfo.InvariantCulture, "Error compile dynamicProxy - {0} errors\n", failures.Count());


                    foreach (var diagnostic in failures)
                    {
                        exceptionMessage += diagnostic + "\n";

                        if(diagnostic.Severity == DiagnosticSeverity.Error)
                        {
                            exceptionOnCompile = false;
                        }
                    }

                    // The flag ends false, and the exception is thrown, only when at least one
                    // failure has Error severity. When every failure is a warning treated as an
                    // error, execution goes on to load the emitted stream.
                    if(!exceptionOnCompile)
                    {
                        Trace.WriteLine(exceptionMessage, TraceLevel.Verbose);
                        throw new InvalidOperationException(exceptionMessage);
                    }
                }



                ms.Seek(0, SeekOrigin.Begin);

                byte[] assembl = ms.ToArray();

                if (!generateInMemory)
                {
                    // The DLL goes beside the source assembly, so bin\Contracts.dll gives
                    // bin\Contracts_Proxy.dll, overwriting any existing file; the returned
                    // assembly is still loaded from the bytes, not from this file.
                    string pad = Path.Combine(Path.GetDirectoryName(basePath), assemblyFullName + ".dll");
                    File.WriteAllBytes(pad, assembl);
                }

                return Assembly.Load(assembl);


            }
        }

        private static void AddReferencedAssemblyToMetadataReference(IList<MetadataReference> referenceList, string assemblyName, string path)
        {
            string file = assemblyName + ".dll";
            // File.Exists on the bare name checks relative to the current working directory first;
            // only if nothing is there is the given directory tried.
            bool fileExists = File.Exists(file);

            if(!fileExists)
            {
                file = Path.Combine(path, file);
                fileExists = File.Exists(file);
            }

            if (fileExists)
            {
                // The assembly is loaded so that its Location, the path the loader actually used,
                // becomes the reference path.
                Assembly loadedAssembly = Assembly.LoadFrom(file);
                if (loadedAssembly != null)
                {
                    string location = loadedAssembly.Location;
                    FileInfo fileInfo = new FileInfo(location);
                    fileExists = false;
                    foreach (var checkedReference in referenceList)
                    {
                        var checkedReferenceName = checkedReference.Display;
                        // Duplicate detection is a case-insensitive substring test on the file
                        // name, so a reference to A.B.C.dll does not hide A.B.dll, but any display
                        // path ending in the same file name does.
                        if (checkedReferenceName.ToUpperInvariant().Contains(fileInfo.Name.ToUpperInvariant()))
                        {
                            fileExists = true;

                            break;
                        }
                    }

                    if(fileExists == false)
                    {
                        referenceList.Add(MetadataReference.CreateFromFile(location));
                    }
                }
            }
        }

        private static CompilationUnitSyntax CopyAssemblyAttributes(CompilationUnitSyntax codeBase,
            Assembly assemblySource)
        {
            // Each call returns a new compilation unit, so the result is threaded through all ten
            // copies in turn.
            var temp = CopyAssemblyAttributeOfType<AssemblyTitleAttribute>(codeBase, assemblySource,
                (a) => a.Title);
            temp = CopyAssemblyAttributeOfType<AssemblyCompanyAttribute>(temp, assemblySource,
                (a) => a.Company);
            temp = CopyAssemblyAttributeOfType<AssemblyProductAttribute>(temp, assemblySource,
                (a) => a.Product);
            temp = CopyAssemblyAttributeOfType<AssemblyCopyrightAttribute>(temp, assemblySource,
                (a) => a.Copyright);
            temp = CopyAssemblyAttributeOfType<AssemblyFileVersionAttribute>(temp, assemblySource,
                (a) => a.Version);
            temp = CopyAssemblyAttributeOfType<AssemblyVersionAttribute>(temp, assemblySource,
                (a) => a.Version);
            temp = CopyAssemblyAttributeOfType<AssemblyTrademarkAttribute>(temp, assemblySource,
                (a) => a.Trademark);
            temp = CopyAssemblyAttributeOfType<AssemblyConfigurationAttribute>(temp, assemblySource,
                (a) => a.Configuration);
            temp = CopyAssemblyAttributeOfType<AssemblyDescriptionAttribute>(temp, assemblySource,
                (a) => a.Description);
            temp = CopyAssemblyAttributeOfType<AssemblyCultureAttribute>(temp, assemblySource,
                (a) => a.Culture);
            return temp;
        }

        private static CompilationUnitSyntax CopyAssemblyAttributeOfType<T>(CompilationUnitSyntax codeBase,
            Assembly assemblySource, Func<T, string> extractContent) where T : Attribute
        {
            CompilationUnitSyntax temp = codeBase;
            // Attributes are read with inherit false, and only the first instance found is copied,
            // as an assembly-targeted attribute list with a single string argument.
            var customAttributes = assemblySource.GetCustomAttributes(typeof(T), false);
            if (customAttributes != null && customAttributes.Length > 0)
            {
                var titleAttribute = (T)customAttributes[0];
                var title = extractContent(titleAttribute);
                temp = temp.AddAttributeLists(SyntaxFactory.AttributeList(
                        SyntaxFactory.SingletonSeparatedList<AttributeSyntax>(
                            SyntaxFactory.Attribute(typeof(T).AsNameSyntax()).WithArgumentList(
                                SyntaxFactory.AttributeArgumentList(
                                    SyntaxFactory.SingletonSeparatedList<AttributeArgumentSyntax>(
                                        SyntaxFactory.AttributeArgument(
                                            SyntaxFactory.LiteralExpression(
                                                SyntaxKind.StringLiteralExpression,
                                                SyntaxFactory.Literal(title))))))))
                    .WithTarget(
                        SyntaxFactory.AttributeTargetSpecifier(
                            SyntaxFactory.Token(SyntaxKind.AssemblyKeyword))));
            }

            return temp;
        }

        internal static string GetAssemblyCodeFileName(Assembly assemblySource, bool fullName = true)
        {
            if (assemblySource == null) throw new ArgumentNullException(nameof(assemblySource));
            // True gives the display name including version, culture and key token, plus .cs;
            // false gives just the simple name, e.g. Contracts.cs.
            if (fullName) return assemblySource.FullName + ".cs";
            return assemblySource.GetName().Name + ".cs";
        }

        private static CompilationUnitSyntax GenerateCodeBase(Assembly assemblySource)
        {
            CompilationUnitSyntax result = SyntaxFactory.CompilationUnit();

            IList<NamespaceDeclarationSyntax> namespaceDeclarationList = new List<NamespaceDeclarationSyntax>();
            // This placeholder collects contract types without a namespace; its name is never
            // emitted, because only its members are copied into the compilation unit at the end.
            NamespaceDeclarationSyntax globalNamespace = SyntaxFactory.NamespaceDeclaration(SyntaxFactory.IdentifierName(""));
            NamespaceDeclarationSyntax temp;
            foreach (Type t in assemblySource.GetTypes())
            {
                if (IsServiceContractClass(t))
                {
                    temp = null;
                    // Namespaces are matched by the text of their name, so all contracts of one
                    // namespace end up in a single declaration.
                    foreach (NamespaceDeclarationSyntax n in namespaceDeclarationList)
                    {
                        if (n.Name.ToString() == t.Namespace)
                        {
                            temp = n;
                            break;
                        }
                    }
                    bool inNamespace = !string.IsNullOrEmpty(t.Namespace);
                    if (temp == null)
                    {
                        if (inNamespace)
                        {
                            temp = SyntaxFactory.NamespaceDeclaration(
                                (t.Namespace.Split('.').GetNamespaceNameSyntax()));
                        }
                        else
                        {
                            temp = globalNamespace;
                        }
                    }
                    else
                    {
                        // The found node is taken out because GenerateProxyType returns a new
                        // node; the updated node is added back at the end of the list, so a
                        // namespace moves to the end each time it gains a proxy.
                        namespaceDeclarationList.Remove(temp);
                    }



                    // Generate real Contract using our standard ProxyGenerator

                    // Construction d'un proxy pour un contrat non générique uniquement
                    if(t.ContainsGenericParameters == false)
                    {
                        temp = ContractsAndServicesExplorer.Instance.GenerateProxyType(t, temp);
                    }
                    



                    if (inNamespace)
                    {
                        namespaceDeclarationList.Add(temp);
                    }
                    else
                    {
                        globalNamespace = temp;
                    }
                }
            }

            // Types without a namespace are placed directly in the compilation unit, ahead of all
            // namespace declarations.
            if (globalNamespace.Members.Any())
            {
                result = result.AddMembers(globalNamespace.Members.ToArray());
            }

            result = result
                .AddMembers(namespaceDeclarationList.ToArray());

            result = CopyAssemblyAttributes(result, assemblySource);

            // Both marker attributes go into one assembly-targeted list, without arguments.
            if (StandardContractsAndServicesHelper.IsContractAssembly(assemblySource))
            {
                var serviceContractAttributeSyntax =
                    SyntaxFactory.Attribute(typeof(AssemblyServicesAttribute).AsNameSyntax());
                var dataContractAttributeSyntax =
                    SyntaxFactory.Attribute(typeof(AssemblyContractsAttribute).AsNameSyntax());
                result = result.AddAttributeLists(SyntaxFactory.AttributeList(
                        SyntaxFactory.SeparatedList<AttributeSyntax>(new[]
                        {serviceContractAttributeSyntax, dataContractAttributeSyntax}))
                    .WithTarget(
                        SyntaxFactory.AttributeTargetSpecifier(
                            SyntaxFactory.Token(SyntaxKind.AssemblyKeyword))));
            }

            return result;
        }
    }
}

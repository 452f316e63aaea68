using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Agilent.TMDeveloper.ComponentModel.Exceptions;
using Agilent.TMDeveloper.ComponentModel.Services.Properties;
using Agilent.TMDeveloper.ComponentModel.Utility;
using Agilent.TMFramework.ComponentModel;
using Agilent.TMFramework.ComponentModel.Services.Utility;
using Agilent.TMFramework.InstrumentIO;
using Microsoft.CSharp;
using Microsoft.VisualBasic;

namespace Agilent.TMDeveloper.ComponentModel.Services
{
    /// <summary>
    /// Compiles user expressions into evaluator classes at run time through CodeDOM. Single
    /// expressions are cached in a static dictionary shared by every instance of this service. Sets
    /// of expressions are compiled together on every call and are not cached.
    /// </summary>
    public class ExpressionManager : TmServiceComponent, IExpressionService
    {
        /// <summary>
        /// Counter used to build unique type names for dynamically built
        /// expression evaluators.
        /// </summary>
        private static int m_TypeCount = -1;

        /// <summary>
        /// Constructor
        /// </summary>
        public ExpressionManager()
        {
            Initialize();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="container"></param>
        public ExpressionManager(IServiceContainer container)
            : base(container)
        {
            Initialize();      
        }

        /// <summary>
        /// Set up the service.
        /// </summary>
        private void Initialize()
        {
            // Without a container the service is not registered. With one, it is registered under
            // both the concrete type and the interface.
            if (ServiceContainer != null)
            {
                ServiceContainer.AddService(typeof(ExpressionManager), this);
                ServiceContainer.AddService(typeof(IExpressionService), this);
            }        }

        #region IExpressionService members

        /// <summary>
        /// Creates an expression evaluator for the given expression that will evaluate to a Boolean value and 
        /// can optionally access a set of resource variables that have been assigned to specific names. These
        /// resources could be instruments, components, or collections of elements.
        /// </summary>
        /// <param name="system"></param>
        /// <param name="expression"></param>
        /// <param name="language"></param>
        /// <param name="resources"></param>
        /// <param name="baseEvaluator">Type of the evaluator from which the compiled expression will be derived.</param>
        /// <returns></returns>
        IExpressionEvaluator IExpressionService.CreateExpressionEvaluator(object system, string expression, CodeLanguage language, IDictionary resources, Type baseEvaluator)
        {
            return CreateExpressionEvaluatorImp(system, expression, language, resources, baseEvaluator);
        }

        /// <summary>
        /// Creates an expression evaluator for the given expression that will evaluate to a Boolean value and 
        /// can optionally access a set of resource variables that have been assigned to specific names. These
        /// resources could be instruments, components, or collections of elements.
        /// </summary>
        /// <param name="system"></param>
        /// <param name="expression"></param>
        /// <param name="language"></param>
        /// <param name="resources"></param>
        /// <returns></returns>
        IExpressionEvaluator IExpressionService.CreateExpressionEvaluator(object system, string expression, CodeLanguage language, IDictionary resources)
        {
            return CreateExpressionEvaluatorImp(system, expression, language, resources, null);
        }

        /// <summary>
        /// Creates an expression evaluator for the given expression that will evaluate to a Boolean value and 
        /// can optionally access a set of resource variables that have been assigned to specific names. These
        /// resources could be instruments, components, or collections of elements.
        /// </summary>
        /// <param name="system"></param>
        /// <param name="expressions"></param>
        /// <param name="language"></param>
        /// <param name="resources"></param>
        /// <returns></returns>
        IDictionary<string, IExpressionEvaluator> IExpressionService.CreateExpressionEvaluator(object system, IDictionary<string, string> expressions, CodeLanguage language,
            IDictionary resources)
        {
            return CreateExpressionEvaluatorImp(system, expressions, language, resources, null);
        }

        /// <summary>
        /// Creates an expression evaluator for the given expression that will evaluate to a Boolean value and 
        /// can optionally access a set of resource variables that have been assigned to specific names. These
        /// resources could be instruments, components, or collections of elements.
        /// </summary>
        /// <param name="system"></param>
        /// <param name="expressions"></param>
        /// <param name="language"></param>
        /// <param name="resources"></param>
        /// <param name="baseEvaluator"></param>
        /// <returns></returns>
        IDictionary<string, IExpressionEvaluator> IExpressionService.CreateExpressionEvaluator(object system, IDictionary<string, string> expressions, CodeLanguage language,
            IDictionary resources, Type baseEvaluator)
        {
            return CreateExpressionEvaluatorImp(system, expressions, language, resources, baseEvaluator);
        }

        #endregion

        #region ExpressionManager methods and properties

        /// <summary>
        /// Key used by the expressions dictionary
        /// </summary>
        private class ExpressionKey
        {
            /// <summary>
            /// Constructor for expression key
            /// </summary>
            /// <param name="expression"></param>
            /// <param name="language"></param>
            /// <param name="baseEvaluator"></param>
            /// <param name="resources"></param>
            public ExpressionKey(string expression, CodeLanguage language, Type baseEvaluator,
                IDictionary resources)
            {
                Expression = expression;
                Language = language;
                BaseEvaluator = baseEvaluator;
                Resources = resources;
            }

            /// <summary>
            /// Expression associated with the key
            /// </summary>
            public string Expression { get; private set; }

            /// <summary>
            /// Language associated with the key
            /// </summary>
            public CodeLanguage Language { get; private set; }

            /// <summary>
            /// Evaluator associated with the key
            /// </summary>
            public Type BaseEvaluator { get; private set; }

            /// <summary>
            /// Resource associated with the key
            /// </summary>
            public IDictionary Resources { get; private set; }

            /// <summary>
            /// Equals method
            /// </summary>
            /// <param name="obj"></param>
            /// <returns></returns>
            public override bool Equals(object obj)
            {
                ExpressionKey obj2 = obj as ExpressionKey;
                if (obj2 == null)
                    return false;

                if (string.Equals(obj2.Expression, Expression) && obj2.Language.Equals(Language))
                {
                    // A null base evaluator matches only another null; otherwise the types are
                    // compared with Type.Equals.
                    if (((obj2.BaseEvaluator == null) && (BaseEvaluator == null)) ||
                        ((obj2.BaseEvaluator != null) && (obj2.BaseEvaluator.Equals(BaseEvaluator))))
                    {
                        // Two keys match when expression text, language and base evaluator are
                        // equal and both resource dictionaries are null, or both hold the same
                        // number of entries with the same key names. Resource values and their
                        // types are never compared, so Equals treats dictionaries with the same
                        // names but different objects as equal.
                        if (((obj2.Resources == null) && (Resources == null))
                            || ((obj2.Resources != null) && (Resources != null)
                            && (obj2.Resources.Count == Resources.Count)
                            && CheckKeys(obj2.Resources.Keys)))
                            return true; 
                    }
                }

                return false;
            }

            /// <summary>
            /// Checks if the given keys match that of this instances key
            /// </summary>
            /// <param name="keys"></param>
            /// <returns></returns>
            private bool CheckKeys(ICollection keys)
            {
                // Check for here for equality, matching keys
                foreach (object key in keys)
                {
                    if (!Resources.Contains(key)) return false; 
                }
                return true; 
            }

            /// <summary>
            /// GetHashCode method
            /// </summary>
            /// <returns></returns>
            public override int GetHashCode()
            {
                // Null members contribute 0 to the XOR. The resource part is the dictionary
                // object's own GetHashCode, not a value built from its keys.
                return ((Expression != null) ? Expression.GetHashCode() : 0) ^ Language.GetHashCode() ^
                       ((BaseEvaluator != null) ? BaseEvaluator.GetHashCode() : 0) ^
                       ((Resources != null) ? Resources.GetHashCode() : 0);
            }
        }

        /// <summary>
        /// Cache of expressions that have previously been processed.
        /// </summary>
        private static Dictionary<ExpressionKey, IExpressionEvaluator> m_expressions = new Dictionary<ExpressionKey, IExpressionEvaluator>();

        /// <summary>
        /// Internal implementation of expression evaluator creator.
        /// </summary>
        /// <param name="system"></param>
        /// <param name="expr"></param>
        /// <param name="language"></param>
        /// <param name="resources"></param>
        /// <param name="baseEvaluator"></param>
        /// <returns></returns>
        private IExpressionEvaluator CreateExpressionEvaluatorImp(object system, string expr, CodeLanguage language,
            IDictionary resources, Type baseEvaluator)
        {
            // Create key
            ExpressionKey key = new ExpressionKey(expr, language, baseEvaluator, resources);

            // Look for expression evaluator
            if (m_expressions.ContainsKey(key))
            {
                // A hit returns the same evaluator instance to every caller asking with an equal
                // key, so evaluators from this path are shared. Null results for empty expressions
                // are cached as well.
                return m_expressions[key];
            }
            
            // Else we haven't seen the expression so we need to create an evaluator for it.
            IExpressionEvaluator expression = MakeEvaluator(expr, language, resources, baseEvaluator);

            // Add to the keys if successful
            m_expressions.Add(key, expression);
            // The entry above is added only when MakeEvaluator returned without throwing. A
            // compile failure leaves no entry, so the same expression is compiled again on the
            // next request.
            return expression;
        }

        /// <summary>
        /// Internal implementation of expression dictionary creator.
        /// </summary>
        /// <param name="system"></param>
        /// <param name="expressions"></param>
        /// <param name="language"></param>
        /// <param name="resources"></param>
        /// <param name="baseEvaluator"></param>
        /// <returns></returns>
        private IDictionary<string, IExpressionEvaluator> CreateExpressionEvaluatorImp(object system, IDictionary<string, string> expressions, CodeLanguage language,
            IDictionary resources, Type baseEvaluator)
        {
            // This path bypasses the cache; every call compiles and loads a new in-memory
            // assembly.
            IDictionary<string, IExpressionEvaluator> exprDict = MakeEvaluator(expressions, language, resources, baseEvaluator);
            return exprDict;
        }

        /// <summary>
        /// Creates a dynamic resource data member for the expression evaluator to use.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static CodeMemberProperty GenerateResourceProperty(string name, Type type)
        {
            // Return property
            CodeMemberProperty prop = new CodeMemberProperty();
            // Emits a read-only private property named after the resource key, whose getter
            // returns (type)this.Resources[name]. The base evaluator must expose a member called
            // Resources that accepts a string index. The name must be a valid identifier in the
            // target language and must not clash with Evaluate, Expression or base members.
            // Example: key "myDmm" holding a DMM object gives a property myDmm of that object's
            // runtime type.
            prop.Name = name;
            prop.HasGet = true;
            prop.HasSet = false;
            prop.Type = new CodeTypeReference(type);
            prop.Attributes = MemberAttributes.Private;

            // Property value retrieval code
            CodeFieldReferenceExpression resourcesRef = new CodeFieldReferenceExpression(
                        new CodeThisReferenceExpression(), "Resources");
            CodeIndexerExpression indexExpr = new CodeIndexerExpression(resourcesRef,
                        new CodePrimitiveExpression(name));
            CodeCastExpression cast = new CodeCastExpression(type, indexExpr);
            prop.GetStatements.Add(new CodeMethodReturnStatement(cast));
			return prop;
		}

        /// <summary>
        /// Create a dynamic private field to hold the resolved dynamically resource type.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private static CodeMemberField GenerateResourceField(string name, Type type)
        {
            // Example: resource "myDmm" gets the field m_myDmm. GenerateAcquiredResourceProperty
            // builds the same name with the same format, so the two must stay in step.
            string fieldName = string.Format("m_{0}", name);
            // The null start value makes the first read of the matching property fetch the
            // resource.
            return new CodeMemberField(type, fieldName) {Attributes = MemberAttributes.Private,
                                                        InitExpression = new CodePrimitiveExpression(null)};
        }

        /// <summary>
        /// Generates the accessor method to retrieve the dynamic resource.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        private static CodeMemberProperty GenerateAcquiredResourceProperty(string name, Type type)
        {
            // Return property
            CodeMemberProperty prop = new CodeMemberProperty();            
            // Emits a lazily resolving getter, roughly: if (m_x == null) { object obj = null; obj
            // = this.GetDynamicResource("x"); m_x = (T)obj; } return m_x; so GetDynamicResource
            // must be reachable from the generated class and take the resource name. A non-null
            // result is kept in the field; a null result is fetched again on every read. A result
            // of the wrong type throws InvalidCastException when the expression is evaluated, not
            // when it is compiled.
            string fieldName = string.Format("m_{0}", name);
            prop.Name = name;
            prop.HasGet = true;
            prop.HasSet = false;
            prop.Type = new CodeTypeReference(type);
            prop.Attributes = MemberAttributes.Private;
            
            // Reference to the member variable used to hold the acquired component
            CodeExpression fieldRef = new CodeVariableReferenceExpression(fieldName);

            // Null represents a member variable value that needs to be acquired
            CodeExpression compare = new CodePrimitiveExpression(null);

            // Generate an executing statement that checks if the acquired component
            // member variable == null                        
            CodeExpression condition = new CodeBinaryOperatorExpression(fieldRef,
                CodeBinaryOperatorType.IdentityEquality, compare);

            // if the member variable is == to null, then we need to acquire the component from the
            // global system variable
            // Create our "keep in scope" dynamic variable
            CodeVariableDeclarationStatement statement1 =
                new CodeVariableDeclarationStatement(typeof(object), "obj", new CodePrimitiveExpression(null));

            // Generate a statement to invoke with the object as the argument
            CodeMethodInvokeExpression invoke = new CodeMethodInvokeExpression(new CodeThisReferenceExpression(),
                "GetDynamicResource", new CodePrimitiveExpression(name));

            // Assign the dynamic resource results to the temporary object
            CodeAssignStatement assign1 = new CodeAssignStatement(new CodeVariableReferenceExpression("obj"), invoke);

            // Cast the temporary object
            CodeCastExpression cast = new CodeCastExpression(type, new CodeVariableReferenceExpression("obj"));

            // Assign the cast object to the member variable
            CodeAssignStatement assign2 = new CodeAssignStatement(fieldRef, cast);

            // Assemble the if statement for get accessor
            CodeStatement[] statements = { statement1, assign1, assign2 };
            // These statements run only inside the null check; the return below runs on every
            // read.
            prop.GetStatements.Add(new CodeConditionStatement(condition, statements));

            // Return statement for the get accessor
            CodeVariableReferenceExpression expr = new CodeVariableReferenceExpression(fieldName);
            prop.GetStatements.Add(new CodeMethodReturnStatement(expr));
            return prop;
        }

        /// <summary>
        /// Overrides Expression so the evaluator reports its own source text. The text is emitted
        /// as a string literal, so the code generator escapes quotes and line breaks in it.
        /// </summary>
        private static CodeMemberProperty GenerateExpressionProperty(string expression)
        {
            return new CodeMemberProperty
            {
                Attributes = MemberAttributes.Public | MemberAttributes.Override,
                HasGet = true,
                HasSet = false,
                Name = "Expression",
                Type = new CodeTypeReference(typeof(string)),
                GetStatements =
                {
                   new CodeMethodReturnStatement(new CodePrimitiveExpression(expression))
                }
            };
        }

        /// <summary>
        /// Creates the evaluate method for the expression evaluator to use that will
        /// return a true or false expression.
        /// </summary>
        /// <param name="expression"></param>
        private static CodeMemberMethod GenerateEvaluateMethod(string expression)
        {
            // Create the method
            return new CodeMemberMethod()
            {
                Name = "Evaluate",
                Attributes = MemberAttributes.Public | MemberAttributes.Override,
                ReturnType = new CodeTypeReference(typeof(bool)),
                // Return the provided expression as a return statement in the method
                Statements = {new CodeMethodReturnStatement(new CodeSnippetExpression(expression))}
            };
        }

        /// <summary>
        /// Searches this instance of a typed obejct for its complete base type heirarchy and also its set
        /// of implemented interfaces, to build a hashtable of dependent references (assemblies) of its containing
        /// type.
        /// </summary>
        /// <param name="type"></param>
        /// <param name="resourceRefs"></param>
        private static void FindDependentReferences(Type type, ref Hashtable resourceRefs)
        {            
            // Adds, by local file path, the assembly of every base class up to Object and of every
            // implemented interface. GetInterfaces already returns inherited interfaces, so only
            // base types need recursion, and the recursion stops at a type whose BaseType is null.
            // The Hashtable is used as a set and its values stay null.
            Uri uri = null;

            // Type and calling assembly FileCodeBase needs to expanded to get its own dependent references
            if (type.BaseType != null)
            {
                // Concat the local path for the assembly
                uri = new Uri(type.BaseType.Assembly.Location);
                // System, System.Data and System.Xml are skipped because they are already in the
                // set under short file names, which a full path would not match.
                if (!resourceRefs.Contains(uri.LocalPath) && !CheckSystemReferences(type.BaseType))
                {
                    resourceRefs.Add(uri.LocalPath, null);                    
                }

                // Serach further in the recursive heirarchy
                FindDependentReferences(type.BaseType, ref resourceRefs);
            }

            // Add all the types that are interfaces to the referenced assemblies
            foreach (Type interfaceType in type.GetInterfaces())
            {
                uri = new Uri(interfaceType.Assembly.Location);
                
                if (!resourceRefs.Contains(uri.LocalPath) && !CheckSystemReferences(interfaceType))
                {
                    resourceRefs.Add(uri.LocalPath, null);
                }
            }
        }

        /// <summary>
        /// Checks if a Type is within any of the defult System assemblies. 
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private static bool CheckSystemReferences(Type type)
        {
            // Compares the simple assembly name only, so version and culture do not matter.
            if (type.Assembly.GetName().Name == "System" ||
                type.Assembly.GetName().Name == "System.Data" || 
                type.Assembly.GetName().Name == "System.Xml")
                return true;

            return false;
        }

        /// <summary>
        /// This software module compiles a dynamic object derived from the ExpressionEvaluator 
        /// located in this module, and returns an instance of the type.
        /// </summary>
        /// <param name="expression">A string expression such as "myComp.Status == TmComponentStatus.Configured &amp; (myDMM.SenseFunction == SenseFunctionMethod.VoltageDC)",
        /// which evaluates to a Boolean.</param>
        /// <param name="resources">Resource or list of Resources whose references are included in the expression,
        /// which at minimum includes the component(s) that we are interested in evaluating to determine
        /// its availability to participate in the measurment state. The optional Resources (e.g.,
        /// system, Instruments, Components) are provided as an IDictionary (hashtable), # where the
        /// "key" is a name the user has chosen for the expression. E.g., If my expression is
        /// using an instrument named "myInstrument", the Resources dictionary could contain an
        /// entry keyed "myInstrument" of type IComponent. This way we know of the dependent
        /// resources that the expression is using.</param>
        /// <param name="language">The language the expression is written in.</param>
        /// <returns>An instance of an IExpressionEvaluator derived from ExpressionEvaluatorBase.</returns>
        private static IExpressionEvaluator MakeEvaluator(string expression, CodeLanguage language,
                                                          IDictionary resources, Type baseEvaluator)
        {
            // Shortcut for empty or null expressions
            if (string.IsNullOrEmpty(expression))
                return null;

            // Some shortcuts
            if (string.Equals(expression, "true", StringComparison.OrdinalIgnoreCase))
            {
                // "true" and "false" in any letter case return shared prebuilt evaluators without
                // compiling, and resources are neither checked nor used.
                return ExpressionEvaluatorBase.TrueExpressionEvaluator;
            }
            if (string.Equals(expression, "false", StringComparison.OrdinalIgnoreCase))
            {
                return ExpressionEvaluatorBase.FalseExpressionEvaluator;
            }

            // Local variables
            string traceName = "ExpressionManager.MakeEvaluator";

            #region Validate arguments
            
            // A missing dictionary becomes an empty one, and that new dictionary is what the
            // evaluator is initialized with.
            if (resources == null)
                resources = new Hashtable();

            if (baseEvaluator == null)
                baseEvaluator = typeof(ExpressionEvaluatorBase);

            // Compare with the empty string gives <= 0 only for an empty or null location, meaning
            // the assembly has no file the compiler could reference.
            if (string.Compare(baseEvaluator.Assembly.Location, string.Empty) <= 0)
            {
                Exception exception = new ExpressionCompilationException(
                string.Format(Resources.Culture, Resources.ExpressionEvaluationMissingCodeBase, baseEvaluator));
                Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo, new TmTraceEntry(traceName,
                    TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, exception));
                throw exception;
            }
            #endregion
            

            #region Setup compiler environment and hooks

            CompilerParameters cp = new CompilerParameters();
            // The assembly is loaded into the running process rather than written to disk.
            // Assemblies loaded this way stay loaded, which is why single expressions are cached.
            cp.GenerateInMemory = true;

            // Provide references to needed assemblies
            Hashtable referencedAssemblies = new Hashtable();
            Type resourceType = null;

            // Add our included dependent referenced assemblies
            referencedAssemblies["System.dll"] = null;
            referencedAssemblies["System.Data.dll"] = null;
            referencedAssemblies["System.Xml.dll"] = null;

            // Provide references to Factory assemblies needed for expression expression evauators
            Uri uri = new Uri(typeof(System.Runtime.Serialization.ExtensionDataObject).Assembly.Location);
            // The assemblies below are referenced for every expression, whether or not it uses
            // them. Indexer assignment replaces an existing key instead of throwing on a
            // duplicate, as Add would.
            referencedAssemblies[uri.LocalPath] = null;
            uri = new Uri(typeof(TmComponent).Assembly.Location);
            referencedAssemblies[uri.LocalPath] = null;
            uri = new Uri(typeof(IComponentService).Assembly.Location);
            referencedAssemblies[uri.LocalPath] = null;
            uri = new Uri(typeof(Agilent.TMComponents.Connections.SimpleConnection).Assembly.Location);
            referencedAssemblies[uri.LocalPath] = null;
            
            // Add the reference to the base evaluator implementation assembly
            uri = new Uri(baseEvaluator.Assembly.Location);
            referencedAssemblies[uri.LocalPath] = null;

            // Recursivley add references needed implicity by the object model I am using
            FindDependentReferences(baseEvaluator, ref referencedAssemblies);

            #endregion

            // Used to hold produced evaluator instance
            object expressionInstance = null;

            // The namspace, classname
            string namspace = "ExpressionEvaluatorNamespace";

            // Increment the static counter and use the new value to build a unique name.
            string className = String.Format("ExpressionEvaluatorType_{0}", m_TypeCount = m_TypeCount + 1);

            // Create a type system for our class
            // Create a namespace to hold our type and add types (classes) to it
            CodeCompileUnit codeUnit = new CodeCompileUnit();
            // m_TypeCount starts at -1, so the first class compiled in the process is
            // ExpressionEvaluatorType_0 and the next is ExpressionEvaluatorType_1. The name has to
            // be unique within its assembly, and the counter also keeps full names distinct across
            // every generated assembly.
            CodeNamespace code = new CodeNamespace(namspace);
            CodeTypeDeclaration codeClass = new CodeTypeDeclaration(className);
            codeClass.Attributes = MemberAttributes.Public;

            // Set the provided base evaluator as our base class
            codeClass.BaseTypes.Add(baseEvaluator);

            // Generate the code that implements IExpressionEvaluator
            codeClass.Members.Add(GenerateEvaluateMethod(expression));
            // Evaluate returns the expression text inserted verbatim as a snippet. It must
            // therefore be valid syntax in the selected language and convert to bool; mistakes
            // surface as compiler errors below. Both members are emitted as overrides, so the base
            // evaluator must declare an overridable Evaluate() returning bool and an overridable
            // string Expression property.
            codeClass.Members.Add(GenerateExpressionProperty(expression));

            // Add the resource members to our new class definition
            foreach (DictionaryEntry entry in resources)
            {
                // A null value has no runtime type to derive a property type from, so it is
                // rejected before anything is compiled. Keys are read with "as string", so they
                // must be strings.
                if (entry.Value == null)
                {
                    ArgumentNullException argException = new ArgumentNullException("resources", 
                        "Value entries must not be null.");
                    Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo, new TmTraceEntry(traceName,
                        TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, argException));
                    throw argException;
                }

                // Special kind of resource type
                if ((entry.Value is ResourceTypeKind))
                {
                    // Get the type specified
                    resourceType = ((ResourceTypeKind)entry.Value).Type;

                    // Add the needed references                    
                    codeClass.Members.Add(GenerateResourceField(entry.Key as string, resourceType));
                    // A ResourceTypeKind value supplies only the type; the object itself is
                    // fetched when the expression first reads it.
                    codeClass.Members.Add(GenerateAcquiredResourceProperty(entry.Key as string, resourceType));
                }
                    // Normal type resource
                else
                {
                    // Determine the reflected type of the specified resource from the calling system
                    resourceType = entry.Value.GetType();
                    // The property type is the value's concrete runtime type, not a declared
                    // interface. That type must be accessible from the generated assembly, or
                    // compilation fails.
                    codeClass.Members.Add(GenerateResourceProperty(entry.Key as string, resourceType));
                }

                // The compiler needs the resource type's assembly, plus those of its bases and
                // interfaces, to resolve the members the expression touches.
                uri = new Uri(resourceType.Assembly.Location);
                if (!referencedAssemblies.Contains(uri.LocalPath))
                {
                    referencedAssemblies.Add(uri.LocalPath, null);
                }

                // Recursivley add references needed implicity by the object model I am using
                FindDependentReferences(resourceType, ref referencedAssemblies);
            }

            // Add our dependent references to the compiler
            foreach (string reference in referencedAssemblies.Keys)
            {
                // Each key is either a short file name or a full path, and the Hashtable holds
                // each one only once.
                cp.ReferencedAssemblies.Add(reference);
            }

            // Add the class to the code
            code.Types.Add(codeClass);

            // Add the namespace with our class to the unit
            codeUnit.Namespaces.Add(code);

            // Invoke compilation
            CodeDomProvider cdp = null;
            // Only Basic and CSharp are supported. Any other value throws NotSupportedException
            // here, without tracing and without wrapping it in ExpressionCompilationException.
            if (language == CodeLanguage.Basic)
                cdp = new VBCodeProvider();
            else if (language == CodeLanguage.CSharp)
                cdp = new CSharpCodeProvider();
            else
                throw new NotSupportedException(
                    string.Format("Expression language, {0}, is not supported.", language));

            // Get the compiler and result
            ICodeCompiler comp = cdp.CreateCompiler();
            CompilerResults cr = null;

            // Capture the generated source code in a human readable form
            // for debugging and documentation purposes.
            StringBuilder sb = new StringBuilder();
            // The source is generated apart from compilation only so it can be stored on the
            // evaluator as GeneratedCode.
            ICodeGenerator codeGenerator = cdp.CreateGenerator();
            CodeGeneratorOptions cdOptions = new CodeGeneratorOptions();
            StringWriter sw = new StringWriter(sb);

            // Write out the generated code to the string
            codeGenerator.GenerateCodeFromCompileUnit(codeUnit, sw, cdOptions);
            sw.Close();

            // Complie the code with the resolved reference set.
            try
            {
                // Any exception from the compiler is traced and rethrown as
                // ExpressionCompilationException, with the expression text in the message.
                cr = comp.CompileAssemblyFromDom(cp, codeUnit);
                if (cr == null)
                {
                    Exception exception = new ExpressionCompilationException(
                    string.Format(Resources.Culture, Resources.ExpressionCompileFail, expression));
                    Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo, new TmTraceEntry(traceName,
                        TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, exception));
                    throw exception;
                }
            }
            catch (Exception ex)
            {
                Exception exception = new ExpressionCompilationException(
                    string.Format(Resources.Culture, Resources.ExpressionCompileFail, expression), ex);
                Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo, new TmTraceEntry(traceName,
                    TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, exception));
                throw exception;
            }
            // Process compile errors
            if (cr.Errors.HasErrors)
            {
                // Build a string of the errors returned from the compiler       
                string errors = String.Empty;

                // Every entry in Errors is joined, warnings included, one per line. Example: "A"
                // then "B" gives "A\r\nB".
                foreach (CompilerError err in cr.Errors)
                {
                    if (errors == String.Empty)
                    {
                        errors = err.ErrorText;
                    }
                    else
                    {
                        errors = string.Format("{0}\r\n{1}", errors, err.ErrorText);
                    }
                }
                Exception exception = new ExpressionCompilationException(
                    string.Format(Resources.Culture, Resources.ExpressionComilationErrors, expression, errors));
                Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo, new TmTraceEntry(traceName,
                    TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, exception));
                throw exception;
            }
            else
            {
                // Get the type
                Type dynamicType = null;

                // If GetType returns null, CreateInstance throws, and that ends up as the type
                // load error below. CreateInstance also needs the base evaluator to have an
                // accessible parameterless constructor, since the generated class declares none.
                try
                {
                    // Get the qualified namespace type name for the type that we dynamically created
                    dynamicType = cr.CompiledAssembly.GetType(string.Format("{0}.{1}", namspace, className));

                    // Create an instance of the dynamic type
                    expressionInstance = Activator.CreateInstance(dynamicType);

                    // Initialize the expression instance
                    if (expressionInstance is ExpressionEvaluatorBase)
                    {
                        // Initialize runs only when the base evaluator derives from
                        // ExpressionEvaluatorBase. It receives the dictionary used for
                        // compilation, which is the empty one if null was passed.
                        var evaluator = expressionInstance as ExpressionEvaluatorBase;
                        evaluator.Initialize(resources);
                        evaluator.GeneratedCode = sb.ToString();
                    }
                }
                catch (Exception ex)
                {
                    Exception exception = new ExpressionCompilationException(
                    string.Format(Resources.Culture, Resources.ExpressionTypeLoadError, expression), ex);
                    Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo, new TmTraceEntry(traceName,
                        TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, exception));
                    throw exception;
                }
                // Return instance of new type
                if (expressionInstance == null)
                {
                    Exception exception = new Exception("Failed to create instance of generated expression evaluator type.");
                    Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo, new TmTraceEntry(traceName,
                        TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, exception));
                    throw exception;
                }
                // A base evaluator that does not implement IExpressionEvaluator still compiles and
                // is rejected only here.
                if (!(expressionInstance is IExpressionEvaluator))
                {
                    Exception exception = new Exception("Evaluator object does not implement the IExpressionEvaluator interface");
                    Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo, new TmTraceEntry(traceName,
                        TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, exception));
                    throw exception;
                }
                return expressionInstance as IExpressionEvaluator;
            }
        }

        /// <summary>
        /// This software module compiles a dynamic object derived from the ExpressionEvaluator 
        /// located in this module, and returns an instance of the type.
        /// </summary>
        /// <param name="expressions">A string expression such as "myComp.Status == TmComponentStatus.Configured &amp; (myDMM.SenseFunction == SenseFunctionMethod.VoltageDC)",
        /// which evaluates to a Boolean.</param>
        /// <param name="resources">Resource or list of Resources whose references are included in the expression,
        /// which at minimum includes the component(s) that we are interested in evaluating to determine
        /// its availability to participate in the measurment state. The optional Resources (e.g.,
        /// system, Instruments, Components) are provided as an IDictionary (hashtable), # where the
        /// "key" is a name the user has chosen for the expression. E.g., If my expression is
        /// using an instrument named "myInstrument", the Resources dictionary could contain an
        /// entry keyed "myInstrument" of type IComponent. This way we know of the dependent
        /// resources that the expression is using.</param>
        /// <param name="language">The language the expressions are written in.</param>
        /// <returns>An instance of an IExpressionEvaluator derived from ExpressionEvaluatorBase.</returns>
        private static IDictionary<string, IExpressionEvaluator> MakeEvaluator(IDictionary<string, string> expressions, CodeLanguage language,
                                                          IDictionary resources, Type baseEvaluator)
        {
            // Shortcut for empty or null expressions
            if (expressions == null || expressions.Count == 0)
                return null;

            // Local variables
            string traceName = "ExpressionManager.MakeEvaluator";

            #region Validate arguments

            // Null or empty input has already returned null, not an empty dictionary.
            if (resources == null)
                resources = new Hashtable();

            if (baseEvaluator == null)
                baseEvaluator = typeof(ExpressionEvaluatorBase);

            if (string.Compare(baseEvaluator.Assembly.Location, string.Empty) <= 0)
            {
                Exception exception = new ExpressionCompilationException(
                string.Format(Resources.Culture, Resources.ExpressionEvaluationMissingCodeBase, baseEvaluator));
                Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo, new TmTraceEntry(traceName,
                    TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, exception));
                throw exception;
            }
            #endregion


            #region Setup compiler environment and hooks

            CompilerParameters cp = new CompilerParameters();
            cp.GenerateInMemory = true;

            // Provide references to needed assemblies
            Hashtable referencedAssemblies = new Hashtable();
            Type resourceType = null;

            // Add our included dependent referenced assemblies
            referencedAssemblies["System.dll"] = null;
            referencedAssemblies["System.Data.dll"] = null;
            referencedAssemblies["System.Xml.dll"] = null;

            // Provide references to Factory assemblies needed for expression expression evauators
            Uri uri = new Uri(typeof(System.Runtime.Serialization.ExtensionDataObject).Assembly.Location);
            referencedAssemblies[uri.LocalPath] = null;
            // Unlike the single-expression path, this also references the assembly of
            // VisaResourceName.
            uri = new Uri(typeof(VisaResourceName).Assembly.Location);
            referencedAssemblies[uri.LocalPath] = null;
            uri = new Uri(typeof(TmComponent).Assembly.Location);
            referencedAssemblies[uri.LocalPath] = null;
            uri = new Uri(typeof(IComponentService).Assembly.Location);
            referencedAssemblies[uri.LocalPath] = null;
            uri = new Uri(typeof(Agilent.TMComponents.Connections.SimpleConnection).Assembly.Location);
            referencedAssemblies[uri.LocalPath] = null;

            // Add the reference to the base evaluator implementation assembly
            uri = new Uri(baseEvaluator.Assembly.Location);
            referencedAssemblies[uri.LocalPath] = null;

            // Recursivley add references needed implicity by the object model I am using
            FindDependentReferences(baseEvaluator, ref referencedAssemblies);

            #endregion

            // Used to hold produced evaluator instance
            object expressionInstance = null;

            // Keep track of namespaces
            CodeCompileUnit myCodeUnit = new CodeCompileUnit();
            string namspace = "ExpressionEvaluatorNamespace";

            //
            // Define the class and methods.
            //
            // Generated class should be:
            // namespace ExpressionEvaluatorNamespace
            // {
            //      public class ExpressionEvaluatorType_XXXX : Agilent.TMDeveloper.ComponentModel.Services.ExpressionEvaluatorBase
            //      {
            //          public override bool Evaluate()
            //          {
            //              return (<user_code_goes_here>);
            //          }
            //      }
            //  }


            // Create a compile unit
            #region Generate source code, one class per expression

            // We need to generate a unique type name for each expression that is passed in
            // This dictionary of generated type data is keyed by the expression
            Dictionary<string, string> generatedTypeNames = new Dictionary<string, string>();
            // One class is generated per expression, and all of them are compiled into one
            // assembly, so a single bad expression fails the whole set. Only the counter ({1})
            // goes into the name and the key ({0}) is not used, so keys need not be valid
            // identifiers; generatedTypeNames maps each key to its class. Example: with the
            // counter at 4, keys "a" and "b" become ExpressionEvaluatorType_5 and
            // ExpressionEvaluatorType_6.
            foreach (KeyValuePair<string, string> expr in expressions)
            {
                // Here we are increment a static member and using that new value to build a unique name.
                generatedTypeNames.Add(expr.Key, (String.Format("ExpressionEvaluatorType_{1}", expr.Key,
                                     m_TypeCount = m_TypeCount + 1)));
                // Create the generated namespace for this compile unit
                CodeNamespace code = new CodeNamespace(namspace);

                // Create our new class 
                CodeTypeDeclaration codeClass = new CodeTypeDeclaration(generatedTypeNames[expr.Key]);

                // Each class gets its own CodeNamespace object with the same name, and these merge
                // into one namespace in the compiled assembly.
                codeClass.Attributes = MemberAttributes.Public;

                // Set the provided base evaluator as our base class
                codeClass.BaseTypes.Add(baseEvaluator);

                // Generate the code that implements IExpressionEvaluator
                codeClass.Members.Add(GenerateEvaluateMethod(expr.Value));
                codeClass.Members.Add(GenerateExpressionProperty(expr.Value));

                // Add the resource members to our new class definition
                foreach (DictionaryEntry entry in resources)
                {
                    // Resource members are generated again for every class, because each generated
                    // type needs its own copies.
                    if (entry.Value == null)
                    {
                        ArgumentNullException argException = new ArgumentNullException("resources",
                                                                                       "Value entries must not be null.");
                        Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo, new TmTraceEntry(traceName,
                                                                                                 TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, argException));
                        throw argException;
                    }

                    // Special kind of resource type
                    if ((entry.Value is ResourceTypeKind))
                    {
                        // Get the type specified
                        resourceType = ((ResourceTypeKind)entry.Value).Type;

                        // Generate the field to cache the referenced component
                        codeClass.Members.Add(GenerateResourceField(
                            entry.Key as string, resourceType));

                        // Generate the property to retrieve the dynamic component
                        codeClass.Members.Add(GenerateAcquiredResourceProperty(
                            entry.Key as string, resourceType));
                    }
                    // Normal type resource
                    else
                    {
                        // Determine the reflected type of the specified resource from the calling system
                        resourceType = entry.Value.GetType();
                        codeClass.Members.Add(GenerateResourceProperty(
                            entry.Key as string, resourceType));
                    }

                    // Record what references we need for the code
                    uri = new Uri(resourceType.Assembly.Location);
                    if (!referencedAssemblies.Contains(uri.LocalPath))
                    {
                        referencedAssemblies.Add(uri.LocalPath, null);
                    }

                    // Search recursivley for dependent references needed implicity by the object model I am using
                    FindDependentReferences(resourceType, ref referencedAssemblies);
                }

                // Add our dependent references to the compiler
                foreach (string reference in referencedAssemblies.Keys)
                {
                    cp.ReferencedAssemblies.Add(reference);
                }
                // Add the class to the code
                code.Types.Add(codeClass);

                // Add the namespace with our class to the unit
                myCodeUnit.Namespaces.Add(code);
            }

            #endregion

            // Invoke compilation
            CodeDomProvider cdp = null;
            if (language == CodeLanguage.Basic)
                cdp = new VBCodeProvider();
            else if (language == CodeLanguage.CSharp)
                cdp = new CSharpCodeProvider();
            else
                throw new NotSupportedException(
                    string.Format("Expression language, {0}, is not supported.", language));

            // Get the compiler and result
            ICodeCompiler comp = cdp.CreateCompiler();
            CompilerResults cr = null;

            // Capture the generated source code in a human readable form
            // for debugging and documentation purposes.
            StringBuilder sb = new StringBuilder();
            ICodeGenerator codeGenerator = cdp.CreateGenerator();
            CodeGeneratorOptions cdOptions = new CodeGeneratorOptions();
            StringWriter sw = new StringWriter(sb);

            // Write out the generated code to the string
            codeGenerator.GenerateCodeFromCompileUnit(myCodeUnit, sw, cdOptions);
            sw.Close();

            // Complie the code with the resolved reference set.
            try
            {
                // On failure the message lists every expression joined with ";", for example "a >
                // 1;b < 2".
                cr = comp.CompileAssemblyFromDom(cp, myCodeUnit);
                if (cr == null)
                {
                    Exception exception = new ExpressionCompilationException(
                    string.Format(Resources.Culture, Resources.ExpressionCompileFail, String.Join(";", expressions.Values.ToArray<string>())));
                    Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo, new TmTraceEntry(traceName,
                        TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, exception));
                    throw exception;
                }
            }
            catch (Exception ex)
            {
                Exception exception = new ExpressionCompilationException(
                    string.Format(Resources.Culture, Resources.ExpressionCompileFail, String.Join(";", expressions.Values.ToArray<string>())), ex);
                Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo, new TmTraceEntry(traceName,
                    TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, exception));
                throw exception;
            }
            // Process compile errors
            if (cr.Errors.HasErrors)
            {
                // Build a string of the errors returned from the compiler       
                string errors = String.Empty;

                foreach (CompilerError err in cr.Errors)
                {
                    if (errors == String.Empty)
                    {
                        errors = err.ErrorText;
                    }
                    else
                    {
                        errors = string.Format("{0}\r\n{1}", errors, err.ErrorText);
                    }
                }
                Exception exception = new ExpressionCompilationException(
                    string.Format(Resources.Culture, Resources.ExpressionComilationErrors,
                                  String.Join(";", expressions.Values.ToArray<string>()), errors));
                Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo, new TmTraceEntry(traceName,
                    TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, exception));
                throw exception;
            }
            else
            {
                // Types are found through generatedTypeNames by key, not by matching enumeration
                // order.
                IDictionary<string, IExpressionEvaluator> instanceEvaluators = new Dictionary<string, IExpressionEvaluator>();
                // Get the type
                foreach (var expr in expressions)
                {
                    // Get the type
                    Type dynamicType = null;

                    try
                    {
                        // Get the qualified namespace type name for the type that we dynamically created
                        dynamicType =
                            cr.CompiledAssembly.GetType(
                                string.Format("{0}.{1}", namspace, generatedTypeNames[expr.Key]));

                        // Create an instance of the dynamic type
                        expressionInstance = Activator.CreateInstance(dynamicType);

                        // Initialize the expression instance
                        if (expressionInstance is ExpressionEvaluatorBase)
                        {
                            // Every evaluator gets the same resources dictionary and the source of
                            // the whole compile unit, including every class in it.
                            var evaluator = expressionInstance as ExpressionEvaluatorBase;
                            evaluator.Initialize(resources);
                            evaluator.GeneratedCode = sb.ToString();
                        }
                    }
                    catch (Exception ex)
                    {
                        Exception exception = new ExpressionCompilationException(
                            string.Format(Resources.Culture, Resources.ExpressionTypeLoadError, expr.Value), ex);
                        Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo, new TmTraceEntry(traceName,
                            TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, exception));
                        throw exception;
                    }
                    // Return instance of new type
                    if (expressionInstance == null)
                    {
                        Exception exception =
                            new Exception("Failed to create instance of generated expression evaluator type.");
                        Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo, new TmTraceEntry(traceName,
                            TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, exception));
                        throw exception;
                    }
                    if (!(expressionInstance is IExpressionEvaluator))
                    {
                        Exception exception =
                            new Exception(
                                "Evaluator object does not implement the IExpressionEvaluator interface");
                        Trace.WriteLineIf(TmTraceSwitch.SystemSwitch.TraceInfo, new TmTraceEntry(traceName,
                            TmTraceSwitch.SystemSwitch, TmTraceLevel.Error, exception));
                        throw exception;
                    }

                    // Result keys are the input keys. Any failure above throws, so no partial
                    // dictionary is ever returned.
                    instanceEvaluators.Add(expr.Key, expressionInstance as IExpressionEvaluator);
                }
                return instanceEvaluators;
            }
        }
        #endregion

    }

}

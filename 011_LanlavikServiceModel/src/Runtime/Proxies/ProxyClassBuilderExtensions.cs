using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using Lanlavik.Data.Runtime;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Lanlavik.ServiceModel.Configuration;
using static Microsoft.CodeAnalysis.CSharp.SyntaxFactory;


namespace Lanlavik.ServiceModel.Runtime.Proxies
{
    internal static class ProxyClassBuilderExtensions
    {
        static Type _serviceProxyBaseType = null;
        static Type _standardServiceStubBaseType = null;

        static Type ServiceProxyBaseType 
        {
            get
            {
                // The type is resolved lazily on first use and cached. A missing type throws here
                // instead of yielding a null base.
                if (_serviceProxyBaseType == null)
                {
                    Assembly frameworkAssembly = Assembly.Load("ZALNETRO.ServiceModel.Framework");
                    _serviceProxyBaseType = frameworkAssembly.GetType("Lanlavik.ServiceModel.Runtime.Proxies.ServiceProxyBase`1");
                    if (_serviceProxyBaseType == null)
                    {
                        throw new InvalidOperationException("The Type \"Lanlavik.ServiceModel.Runtime.Proxies.ServiceProxyBase<>\" doesn't exist anymore or is not in the same assembly as before.");
                    }
                }
                return _serviceProxyBaseType;
            }
        }

        static Type StandardServiceStubBaseType 
        {
            get
            {
                // Unlike ServiceProxyBaseType, a missing type is left null, and
                // WithWcfStandardStubClass checks for that.
                if (_standardServiceStubBaseType == null)
                {
                    Assembly frameworkAssembly = Assembly.Load("ZALNETRO.ServiceModel.Framework");
                    _standardServiceStubBaseType = frameworkAssembly.GetType("Lanlavik.ServiceModel.Runtime.Proxies.StandardServiceStubBase`1");
                }
                return _standardServiceStubBaseType;
            }
        }

        static Type SingleChannelServiceProxyBaseType 
        {
            get
            {
                return typeof(SingleChannelProxyBase);
            }
        }

        /// <summary>
        /// This method add A syntactic representation of a basic generated class to the given namespace.
        /// The generated class is the proxy of the service and is generated from the contrat's type given in parameter. 
        /// The inheritance and the interface implementation between the generated class and the contract has to be specified.
        /// </summary>
        /// <param name="thisNamespace">
        /// The namespace owner of the basic generated class.
        /// (<c>syntaxNode.AsNamespaceSyntax()</c>)  
        /// </param>
        /// <param name="iType">The Type of the contract.</param>
        /// <returns>The basic generated class.</returns>
        public static NamespaceDeclarationSyntax WithWcfProxyClass(this NamespaceDeclarationSyntax thisNamespace, Type iType)
        {
            return thisNamespace.WithWcfProxyClass(GetDefaultProxyName(iType), ServiceProxyBaseType, iType);
        }

        /// <summary>
        /// This method add A syntactic representation of a generated class inheriting from the given base class and implementing the given contract.
        /// </summary>
        /// <param name="thisNamespace">The namespace owner of the generated class.</param>
        /// <param name="generatedClassName">The name of the generated class.</param>
        /// <param name="baseClassType">The Type of the base class. When it is generic, it is closed with the interface name.</param>
        /// <param name="interfaceType">The Type of the contract.</param>
        /// <param name="interfaceName">The full name used as generic argument of the base class. The contract's full name when empty.</param>
        /// <returns>The namespace enhanced with the generated class.</returns>
        internal static NamespaceDeclarationSyntax WithWcfProxyClass(this NamespaceDeclarationSyntax thisNamespace, string generatedClassName, Type baseClassType, Type interfaceType, string interfaceName = "")
        {
            if (string.IsNullOrEmpty(interfaceName))
            {
                interfaceName = interfaceType.FullName;
            }

            NameSyntax baseNamespaceSyntax = null;
            if (!string.IsNullOrEmpty(baseClassType.Namespace))
            {
                baseNamespaceSyntax = GetNamespaceNameSyntax(baseClassType.Namespace.Split('.'));
            }

            SimpleNameSyntax baseNameSyntax = GetSimpleNameSyntaxFromBaseType(baseClassType);
            // A generic base is closed over the contract name. For example, ServiceProxyBase`1
            // with "My.NS.IFoo" gives My.NS.ServiceProxyBase<My.NS.IFoo>.
            if (baseClassType.IsGenericType)
            {
                // The name is split only on '.', so a nested type name containing '+' stays as one
                // identifier.
                NameSyntax interfaceNameSyntax = GetNameSyntaxFromString(interfaceName);
                baseNameSyntax = ((GenericNameSyntax)baseNameSyntax).WithTypeArgumentList(
                    SyntaxFactory.TypeArgumentList(
                        SyntaxFactory.SingletonSeparatedList<TypeSyntax>(interfaceNameSyntax)));
            }

            NameSyntax baseTypeSyntax = baseNameSyntax;
            // A base type in the global namespace has no qualifier, and the bare name is used.
            if (baseNamespaceSyntax != null && baseNameSyntax != null)
            {
                baseTypeSyntax = SyntaxFactory.QualifiedName(baseNamespaceSyntax, baseNameSyntax);
            }

            ClassDeclarationSyntax classDeclaration =
                SyntaxFactory.ClassDeclaration(generatedClassName).WithModifiers(
                    SyntaxFactory.TokenList(
                        SyntaxFactory.Token(SyntaxKind.PublicKeyword)))
                    .WithBaseList(
                        SyntaxFactory.BaseList(
                            SyntaxFactory.SeparatedList<BaseTypeSyntax>(
                                new SyntaxNodeOrToken[]
                                {
                                    SyntaxFactory.SimpleBaseType(baseTypeSyntax),
                                    SyntaxFactory.Token(SyntaxKind.CommaToken),
                                    SyntaxFactory.SimpleBaseType(interfaceType.AsTypeSyntax())
                                })));

            // Constructors are added before the methods, so the base constructors are mirrored
            // first in member order.
            classDeclaration = classDeclaration.WithConstructors(baseClassType);
            classDeclaration = classDeclaration.WithWcfMethods(interfaceType);
            // Type.GetMethods on an interface returns only the methods it declares itself, not the
            // inherited ones. Each base interface is therefore walked separately, so the class
            // implements all of them.
            foreach (Type implementedInterface in interfaceType.GetInterfaces())
            {
                classDeclaration = classDeclaration.WithWcfMethods(implementedInterface);
            }
            return thisNamespace.AddMembers(classDeclaration);
        }


        /// <summary>
        /// This method add A syntactic representation of an interface useful to expose the contract with the wcf framework.
        /// The interface is generated from the contract's type given in parameter.
        /// This interface aim at parsing to the client when he want to create a new client using the code of the interface.
        /// We used this interface which mimics perfectly the contrat to load the fake contract from the wcf engine.
        /// </summary>
        /// <param name="thisNamespace">
        /// The namespace owner of the basic generated interface.
        /// (<c>syntaxNode.AsNamespaceSyntax()</c>)  
        /// </param>
        /// <param name="iType">The Type of the contract.</param>
        /// <returns>The basic generated interface.</returns>
        public static NamespaceDeclarationSyntax WithWcfStandardClonedInterface(this NamespaceDeclarationSyntax thisNamespace, Type iType)
        {
            InterfaceDeclarationSyntax interfaceDeclaration = SyntaxFactory.InterfaceDeclaration(
                    StandardContractsAndServicesHelper.GetWCFContractName(iType.FullName, false))
                .WithModifiers(
                    SyntaxFactory.TokenList(
                        SyntaxFactory.Token(SyntaxKind.PublicKeyword)));

            IList<AttributeSyntax> attributesToAdd = new List<AttributeSyntax>();
            foreach (CustomAttributeData attributeData in iType.GetCustomAttributesData())
            {
                var arguments = SyntaxFactory.SeparatedList<AttributeArgumentSyntax>();
                foreach (CustomAttributeTypedArgument constructorArg in attributeData.ConstructorArguments)
                {
                    arguments = arguments.Add(SyntaxFactory.AttributeArgument(GetAttributeArgumentExpression(constructorArg)));
                }
                foreach (CustomAttributeNamedArgument namedArg in attributeData.NamedArguments)
                {
                    arguments = arguments.Add(SyntaxFactory.AttributeArgument(GetAttributeArgumentExpression(namedArg.TypedValue)).WithNameEquals(SyntaxFactory.NameEquals(SyntaxFactory.IdentifierName(namedArg.MemberName))));
                }
                // The clone has a different interface name. Forcing Name to the original type name
                // keeps the WCF contract name the same as the original contract's. An explicit Name
                // already copied above is kept as it is.
                if (attributeData.AttributeType.FullName == typeof(ServiceContractAttribute).FullName && !attributeData.NamedArguments.Any(namedArg => namedArg.MemberName == "Name"))
                {
                    arguments = arguments.Add(SyntaxFactory.AttributeArgument(SyntaxFactory.LiteralExpression(SyntaxKind.StringLiteralExpression, SyntaxFactory.Literal(iType.Name))).WithNameEquals(SyntaxFactory.NameEquals(SyntaxFactory.IdentifierName("Name"))));
                }
                // One attribute list holds every copied attribute, for example [A(1), B(X =
                // true)].
                attributesToAdd.Add(SyntaxFactory.Attribute(attributeData.AttributeType.AsNameSyntax()).WithArgumentList(SyntaxFactory.AttributeArgumentList(arguments)));
            }

            interfaceDeclaration = interfaceDeclaration.WithAttributeLists(
                    SyntaxFactory.List(
                        new AttributeListSyntax[]
                        {
                            SyntaxFactory.AttributeList(
                                SyntaxFactory.SeparatedList(attributesToAdd))
                        }));

            // true selects signature-only members, with no bodies, hooks or retry loop.
            interfaceDeclaration = interfaceDeclaration.WithWcfMethods(iType, true);
            foreach (Type implementedInterface in iType.GetInterfaces())
            {
                interfaceDeclaration = interfaceDeclaration.WithWcfMethods(implementedInterface, true);
            }
            return thisNamespace.AddMembers(interfaceDeclaration);
        }

        /// <summary>
        /// This method add A syntactic representation of a basic generated standard service proxy class to the given namespace.
        /// The generated class is the client's proxy of the service and is generated from the contract's type given in parameter. 
        /// The inheritance and the interface implementation between the generated class and the contract has to be specified.
        /// </summary>
        /// <param name="thisNamespace">
        /// The namespace owner of the basic generated class.
        /// (<c>syntaxNode.AsNamespaceSyntax()</c>)  
        /// </param>
        /// <param name="iType">The Type of the contract.</param>
        /// <returns>The basic generated interface.</returns>
        public static NamespaceDeclarationSyntax WithWcfStandardProxyClass(this NamespaceDeclarationSyntax thisNamespace, Type iType)
        {
            string proxyName = StandardContractsAndServicesHelper.GetWCFProxyName(iType.FullName, false);
            // The "true" variant of the contract name is what closes the generic base and is
            // listed as the implemented interface, while iType itself drives the methods.
            string interfaceName = StandardContractsAndServicesHelper.GetWCFContractName(iType.FullName, true);
            return thisNamespace.WithWcfProxyClass(proxyName, ServiceProxyBaseType, iType, interfaceName);
        }

        /// <summary>
        /// This method add A syntactic representation of a basic generated wcf service standard stub class to the given namespace.
        /// The generated class is the implementation of the service and is generated from the contract's type given in parameter. 
        /// </summary>
        /// <param name="thisNamespace">The namespace owner of the basic generated class.</param>
        /// <param name="iType">The Type of the contract.</param>
        /// <returns>The generated proxy class inheriting from the passed partial classes.</returns>
        public static NamespaceDeclarationSyntax WithWcfStandardStubClass(this NamespaceDeclarationSyntax thisNamespace, Type iType)
        {
            string proxyName = StandardContractsAndServicesHelper.GetImplementationProxyName(iType.FullName, false);
            string interfaceName = StandardContractsAndServicesHelper.GetWCFContractName(iType.FullName, true);

            ClassDeclarationSyntax classDeclaration = SyntaxFactory.ClassDeclaration(proxyName).WithModifiers(SyntaxFactory.TokenList(SyntaxFactory.Token(SyntaxKind.PublicKeyword)));

            // When the framework assembly lacks StandardServiceStubBase`1, the stub is emitted as
            // an empty public class with no base list, constructors or methods.
            if (StandardServiceStubBaseType != null)
            {
                // The base is closed over the real contract type, but the class implements the
                // cloned contract by name. The shared method bodies are expected to satisfy both.
                Type standarStubBaseTypeWithImplementedContract = StandardServiceStubBaseType.MakeGenericType(iType);
                TypeSyntax typeSyntax = AsTypeSyntax(standarStubBaseTypeWithImplementedContract);
                classDeclaration = classDeclaration.WithBaseList(
                    SyntaxFactory.BaseList(
                        SyntaxFactory.SeparatedList<BaseTypeSyntax>(
                            new SyntaxNodeOrToken[]
                            {
                                SyntaxFactory.SimpleBaseType(typeSyntax),
                                SyntaxFactory.Token(SyntaxKind.CommaToken),
                                SyntaxFactory.SimpleBaseType(GetNameSyntaxFromString(interfaceName))
                            }
                        )
                    )
                );

                // Constructors are copied from the open generic base definition. Their parameter
                // types come from that definition.
                classDeclaration = classDeclaration.WithConstructors(StandardServiceStubBaseType);
                classDeclaration = classDeclaration.WithWcfMethods(iType);
                foreach (Type implementedInterface in iType.GetInterfaces())
                {
                    classDeclaration = classDeclaration.WithWcfMethods(implementedInterface);
                }
            }
            return thisNamespace.AddMembers(classDeclaration);
        }

        /// <summary>
        /// This method add A syntactic representation of a basic generated single channel proxy class to the given namespace.
        /// The generated class is the client's proxy of the service and is generated from the contract's type given in parameter. 
        /// The inheritance and the interface implementation between the generated class and the contract has to be specified.
        /// </summary>
        /// <param name="thisNamespace">
        /// The namespace owner of the basic generated class.
        /// (<c>syntaxNode.AsNamespaceSyntax()</c>)  
        /// </param>
        /// <param name="iType">The Type of the contract.</param>
        /// <returns>The basic generated interface.</returns>
        public static NamespaceDeclarationSyntax WithSingleChannelProxyClass(this NamespaceDeclarationSyntax thisNamespace, Type iType)
        {
            // The single-channel base is not generic, so no closing over the contract happens
            // here.
            var baseType = SyntaxFactory.SimpleBaseType(SingleChannelServiceProxyBaseType.AsTypeSyntax());
            ClassDeclarationSyntax classDeclaration = 
                SyntaxFactory.ClassDeclaration(GetDefaultProxyName(iType)).WithModifiers(
                    SyntaxFactory.TokenList(
                        SyntaxFactory.Token(SyntaxKind.PublicKeyword)))
                    .WithBaseList(
                        SyntaxFactory.BaseList(
                           SyntaxFactory.SeparatedList<BaseTypeSyntax>(
                                new SyntaxNodeOrToken[]{baseType,
                                                        SyntaxFactory.Token(SyntaxKind.CommaToken),
                                                        SyntaxFactory.SimpleBaseType(iType.AsTypeSyntax())})));
            classDeclaration = classDeclaration.WithConstructors(SingleChannelServiceProxyBaseType);
            classDeclaration = classDeclaration.WithSingleChannelMethods(iType);
            foreach(Type implementedInterface in iType.GetInterfaces())
            {
                // iType is passed as the original owner, so inherited methods still send the outer
                // contract type in CallMethod.
                classDeclaration = classDeclaration.WithSingleChannelMethods(implementedInterface, iType);
            }
            return thisNamespace.AddMembers(classDeclaration);
        }


        /// <summary>
        /// This method add A syntactic representation of the parameters of a given method. 
        /// </summary>
        /// <typeparam name="T">The Type of the syntactic node representation of the method.</typeparam>
        /// <param name="method">
        /// The syntactic node representation of the method.
        /// (<c>method.AsBaseMethodDeclarationSyntax()</c>)  
        /// </param>
        /// <param name="parameters">The reflexivity info of the parameters.</param>
        /// <returns>The syntactic node representation of the method enhanced with the method's parameters.</returns>
        internal static T WithParameters<T>(this T method, ParameterInfo[] parameters)
            where T : BaseMethodDeclarationSyntax
        {
            var parametersSyntax = SyntaxFactory.ParameterList();

            foreach (var param in parameters)
            {
                // A by-ref parameter's type is unwrapped to its element type, so "ref int x" is
                // typed System.Int32 and the ref or out keyword is added as a modifier.
                var parameterSyntax = SyntaxFactory.Parameter(SyntaxFactory.Identifier(param.Name)).WithType(GetParameterType(param).AsTypeSyntax());
                if (param.ParameterType.IsByRef)
                {
                    SyntaxKind refOrOutKind = SyntaxKind.RefKeyword;
                    // ParameterInfo.IsOut separates out from ref. Both show up as IsByRef.
                    if (param.IsOut)
                    {
                        refOrOutKind = SyntaxKind.OutKeyword;
                    }
                    parameterSyntax = parameterSyntax.WithModifiers(
                        SyntaxFactory.TokenList(
                            SyntaxFactory.Token(refOrOutKind)));
                }
                parametersSyntax = parametersSyntax.AddParameters(parameterSyntax);
            }

            return (T)method.WithParameterList(parametersSyntax);
        }

        internal static InvocationExpressionSyntax WithArguments(this InvocationExpressionSyntax method, ParameterInfo[] parameters)
        {
            var argumentsSyntax = SyntaxFactory.ArgumentList();

            foreach (var param in parameters)
            {
                // Arguments pass parameters through by name with the same ref or out keyword, so
                // the forwarded call matches the signature WithParameters builds.
                var argumentSyntax = SyntaxFactory.Argument(SyntaxFactory.IdentifierName(param.Name));
                if (param.ParameterType.IsByRef)
                {
                    SyntaxKind refOrOutKind = SyntaxKind.RefKeyword;
                    if (param.IsOut)
                    {
                        refOrOutKind = SyntaxKind.OutKeyword;
                    }

                    argumentSyntax = argumentSyntax.WithRefKindKeyword(SyntaxFactory.Token(refOrOutKind));
                }
                argumentsSyntax = argumentsSyntax.AddArguments(argumentSyntax);
            }

            return method.WithArgumentList(argumentsSyntax);
        }

        private static Type GetParameterType(ParameterInfo paramInfo)
        {
            Type type = paramInfo.ParameterType;
            if (type.IsByRef)
            {
                type = type.GetElementType();
            }
            return type;
        }

        /// <summary>
        /// This method add A syntactic representation of the constructors of a given type.
        /// </summary>
        /// <typeparam name="T">The Type of the syntactic node representation of the type owner of the constructor.</typeparam>
        /// <param name="constructorType">
        /// The syntactic node representation of the type owner of the constructor.
        /// (<c>type.AsTypeDeclarationSyntax()</c>)  
        /// </param>
        /// <param name="baseClassType">The Type of the base class whose constructors are reproduced.</param>
        /// <returns>The syntactic node representation of the type owner of the constructor enhanced with the constructors.</returns>
        internal static T WithConstructors<T>(this T constructorType, Type baseClassType)
            where T : TypeDeclarationSyntax
        {
            var result = (TypeDeclarationSyntax)constructorType;
            var newMembers = new List<MemberDeclarationSyntax>();
            // Only public constructors are returned and mirrored. Each one becomes "public
            // Name(params) : base(params) { }".
            var constructorInfos = baseClassType.GetConstructors();
            foreach (ConstructorInfo constructorInfo in constructorInfos)
            {
                var constructorSyntax = SyntaxFactory.ConstructorDeclaration(constructorType.Identifier)
                            .WithModifiers(SyntaxFactory.TokenList(
                                                SyntaxFactory.Token(SyntaxKind.PublicKeyword)))
                            .WithBody(SyntaxFactory.Block());
                constructorSyntax = constructorSyntax.WithParameters(constructorInfo.GetParameters());
                ArgumentListSyntax argListSyntax = SyntaxFactory.ArgumentList();
                for (int i = 0; i < constructorSyntax.ParameterList.Parameters.Count; i++)
                {
                    ParameterSyntax param = constructorSyntax.ParameterList.Parameters[i];
                    var argument = SyntaxFactory.Argument(SyntaxFactory.IdentifierName(param.Identifier));
                    // The ref or out modifier must be repeated on the base(...) argument, or the
                    // initializer will not bind to a by-ref base parameter.
                    foreach (SyntaxToken modifier in param.Modifiers)
                    {
                        if (modifier.IsKind(SyntaxKind.OutKeyword) || modifier.IsKind(SyntaxKind.RefKeyword))
                        {
                            argument = argument.WithRefKindKeyword(modifier);
                        }
                    }
                    argListSyntax = argListSyntax.AddArguments(argument);
                }
                constructorSyntax = constructorSyntax.WithInitializer(
                    SyntaxFactory.ConstructorInitializer(
                        SyntaxKind.BaseConstructorInitializer,
                        argListSyntax));

                newMembers.Add(constructorSyntax);
            }
            // All constructors are added in one call, in reflection order.
            return (T)result.AddMembers(newMembers.ToArray());
        }
        
        /// <summary>
        /// This method add A syntactic representation of the methods of a given type useful to generate the wcf class.
        /// </summary>
        /// <typeparam name="T">The Type of the syntactic node representation of the type owner of the method.</typeparam>
        /// <param name="methodOwnerTypeDeclaration">
        /// The syntactic node representation of the type owner of the method.
        /// (<c>type.AsTypeDeclarationSyntax()</c>)  
        /// </param>
        /// <param name="methodOwnerType">The Type of the method owner.</param>
        /// <param name="justSignatureForInterfaceGeneration">
        /// A booleen representing if the type needs the explicit body implementation of the generated method.
        /// (<c>true</c> if the implementation is just a signature)  
        /// </param>
        /// <returns>The syntactic node representation of the type enhanced with the wcf methods.</returns>
        internal static T WithWcfMethods<T>(this T methodOwnerTypeDeclaration, Type methodOwnerType, bool justSignatureForInterfaceGeneration = false)
            where T : TypeDeclarationSyntax
        {
            return (T)methodOwnerTypeDeclaration.WithMethods(methodOwnerType, null, WcfServiceCall, justSignatureForInterfaceGeneration);
        }

        /// <summary>
        /// The syntax used to call the framework for a method from the generated class.
        /// </summary>
        /// <param name="method">Define the called method.</param>
        /// <param name="methodOwnerType">Define the type of the method's owner.(This parameter is useless here.)</param>
        /// <param name="hasReturn">Define if the method has a returned data.</param>
        /// <returns>The code block useded to call the framework.</returns>
        private static BlockSyntax WcfServiceCall(MethodInfo method, Type methodOwnerType, bool hasReturn)
        {
            // The call goes through InnerInterface on the generated class's base. A void call
            // becomes "InnerInterface.M(a, ref b); return;".
            InvocationExpressionSyntax innerServiceCall = InvocationExpression(
                                                                MemberAccessExpression(
                                                                        SyntaxKind.SimpleMemberAccessExpression,
                                                                        IdentifierName("InnerInterface"),
                                                                        IdentifierName(method.Name)))
                                                            .WithArguments(method.GetParameters());

            BlockSyntax callingFrameworkBlock;

            if (hasReturn)
            {
                callingFrameworkBlock = Block(ReturnStatement(innerServiceCall));
            }
            else
            {
                callingFrameworkBlock = Block(ExpressionStatement(innerServiceCall), ReturnStatement(null));
            }

            return callingFrameworkBlock;
        }


        private static TypeDeclarationSyntax WithMethods(this TypeDeclarationSyntax methodOwnerTypeDeclaration, Type methodOwnerType, Type originalMethodOwnerType, Func<MethodInfo, Type, bool, BlockSyntax> serviceCallFunction, bool justSignatureForInterfaceGeneration = false)
        {
            if (originalMethodOwnerType == null)
            {
                originalMethodOwnerType = methodOwnerType;
            }
            TypeDeclarationSyntax result = methodOwnerTypeDeclaration;
            var newMembers = new List<MemberDeclarationSyntax>();
            // Only public methods are returned. For an interface these are just its own declared
            // members.
            MethodInfo[] methodInfos = methodOwnerType.GetMethods();
            foreach (MethodInfo methodInfo in methodInfos)
            {
                var hasReturn = !IsVoidMethod(methodInfo);
                TypeSyntax returnType = PredefinedType(Token(SyntaxKind.VoidKeyword));
                if (hasReturn)
                {
                    returnType = methodInfo.ReturnType.AsTypeSyntax();
                }
                
                MethodDeclarationSyntax methodSyntax = SyntaxFactory.MethodDeclaration(returnType, SyntaxFactory.Identifier(methodInfo.Name))
                            .WithParameters(methodInfo.GetParameters());
                // Attributes are copied only onto the interface clone, so WCF sees the original
                // operation metadata there. Proxy and stub methods carry no attributes.
                if (justSignatureForInterfaceGeneration)
                {
                    IList<AttributeSyntax> attributesToAdd = new List<AttributeSyntax>();
                    foreach (CustomAttributeData attributeData in methodInfo.GetCustomAttributesData())
                    {

                        var arguments = SyntaxFactory.SeparatedList<AttributeArgumentSyntax>();
                        foreach (CustomAttributeTypedArgument constructorArg in attributeData.ConstructorArguments)
                        {
                            arguments = arguments.Add(SyntaxFactory.AttributeArgument(GetAttributeArgumentExpression(constructorArg)));
                        }
                        foreach (CustomAttributeNamedArgument namedArg in attributeData.NamedArguments)
                        {
                            arguments = arguments.Add(SyntaxFactory.AttributeArgument(GetAttributeArgumentExpression(namedArg.TypedValue)).WithNameEquals(SyntaxFactory.NameEquals(SyntaxFactory.IdentifierName(namedArg.MemberName))));
                        }

                        attributesToAdd.Add(SyntaxFactory.Attribute(attributeData.AttributeType.AsNameSyntax()).WithArgumentList(SyntaxFactory.AttributeArgumentList(arguments)));
                    }

                    methodSyntax = methodSyntax.WithAttributeLists(
                        SyntaxFactory.List(
                            new AttributeListSyntax[]
                            {
                                SyntaxFactory.AttributeList(
                                    SyntaxFactory.SeparatedList(attributesToAdd))
                            }));
                }
                if (!justSignatureForInterfaceGeneration)
                {
                    BlockSyntax blockMethodSyntax = SyntaxFactory.Block();

                    // The generated body has this shape: BeforeCall("M"); try { int tryCount = 0;
                    // while (true) { try { <call> } catch (Exception ex) { if (OnExceptionCall(ex,
                    // tryCount)) tryCount++; else throw; } } } finally { AfterCall("M"); }.
                    // BeforeCall runs outside the outer try, so AfterCall never runs when
                    // BeforeCall throws.
                    InvocationExpressionSyntax beforeCallWithMethodName = SyntaxFactory.InvocationExpression(SyntaxFactory.IdentifierName("BeforeCall"))
                                                                                        .WithArgumentList(SyntaxFactory.ArgumentList(SyntaxFactory.SingletonSeparatedList<ArgumentSyntax>(SyntaxFactory.Argument(SyntaxFactory.LiteralExpression(SyntaxKind.StringLiteralExpression, SyntaxFactory.Literal(methodInfo.Name))))));
                    StatementSyntax beforeCallStatement = SyntaxFactory.ExpressionStatement(beforeCallWithMethodName);

                    BlockSyntax tryBlock = SyntaxFactory.Block();
                    VariableDeclarationSyntax tryCountNumber = SyntaxFactory.VariableDeclaration(SyntaxFactory.PredefinedType(SyntaxFactory.Token(SyntaxKind.IntKeyword)), 
                                                                                                 SyntaxFactory.SingletonSeparatedList(SyntaxFactory.VariableDeclarator("tryCount").
                                                                                                                                                    WithInitializer(SyntaxFactory.EqualsValueClause(SyntaxFactory.LiteralExpression(SyntaxKind.NumericLiteralExpression, 
                                                                                                                                                                                                                                    SyntaxFactory.Literal(0))))));
                    BlockSyntax whileTry = SyntaxFactory.Block();
                    // The while(true) loop has no exit condition. The call block must end in a
                    // return statement, which is why both call builders add "return;" even for
                    // void methods. Without it the generated method would call the service
                    // forever.
                    BlockSyntax tryBlockOfWhileTry = serviceCallFunction(methodInfo, originalMethodOwnerType, hasReturn);

                    // tryCount is the number of retries already made: 0 on the first failure, 1
                    // after one retry, and so on. OnExceptionCall alone decides when retrying
                    // stops. A bare rethrow keeps the original stack trace.
                    InvocationExpressionSyntax tryCatchCondition = InvocationExpression(IdentifierName("OnExceptionCall")).WithArgumentList(ArgumentList(SeparatedList<ArgumentSyntax>(new[] { Argument(SyntaxFactory.IdentifierName("ex")), Argument(SyntaxFactory.IdentifierName("tryCount")) })));
                    var tryCatchIfExpression = Block(ExpressionStatement(PostfixUnaryExpression(SyntaxKind.PostIncrementExpression, IdentifierName("tryCount"))));
                    var notTryCatchIfExpression = ElseClause(Block(ThrowStatement(null)));
                    IfStatementSyntax ifCatchExceptionStatement = IfStatement(tryCatchCondition, tryCatchIfExpression).WithElse(notTryCatchIfExpression);
                    BlockSyntax catchBlock = SyntaxFactory.Block(ifCatchExceptionStatement);
                    CatchClauseSyntax catchInTry = SyntaxFactory.CatchClause(SyntaxFactory.CatchDeclaration(typeof(Exception).AsTypeSyntax()).WithIdentifier(Identifier("ex")), null, catchBlock);
                    TryStatementSyntax tryStatement = SyntaxFactory.TryStatement(tryBlockOfWhileTry, SyntaxFactory.List(new[] { catchInTry }), null);
                    whileTry = whileTry.WithStatements(SyntaxFactory.List(new StatementSyntax[] { tryStatement }));

                    WhileStatementSyntax tryStatementOfWhileTrue = SyntaxFactory.WhileStatement(SyntaxFactory.LiteralExpression(SyntaxKind.TrueLiteralExpression), whileTry);
                    tryBlock = tryBlock.WithStatements(
                                   SyntaxFactory.List(
                                       new StatementSyntax[] { 
                                           SyntaxFactory.LocalDeclarationStatement(tryCountNumber),
                                           tryStatementOfWhileTrue}));
                    InvocationExpressionSyntax afterCallWithMethodName = SyntaxFactory.InvocationExpression(SyntaxFactory.IdentifierName("AfterCall"))
                                                                                      .WithArgumentList(SyntaxFactory.ArgumentList(SyntaxFactory.SingletonSeparatedList<ArgumentSyntax>(SyntaxFactory.Argument(SyntaxFactory.LiteralExpression(SyntaxKind.StringLiteralExpression, SyntaxFactory.Literal(methodInfo.Name))))));
                    ExpressionStatementSyntax afterCallStatement = SyntaxFactory.ExpressionStatement(afterCallWithMethodName);

                    TryStatementSyntax tryStatementOfBlockMethod = SyntaxFactory.TryStatement(tryBlock, SyntaxFactory.List<CatchClauseSyntax>(), SyntaxFactory.FinallyClause(SyntaxFactory.Block((IEnumerable<StatementSyntax>)SyntaxFactory.List<ExpressionStatementSyntax>(new[] { afterCallStatement }))));

                    blockMethodSyntax = blockMethodSyntax.WithStatements(
                                   SyntaxFactory.List(
                                       new StatementSyntax[] { 
                                           beforeCallStatement,
                                           tryStatementOfBlockMethod
                                       }));
                    // The proxy bases declare none of the contract's members, so the generated
                    // method implements the interface member ("public virtual").
                    methodSyntax = methodSyntax.WithModifiers(
                            SyntaxFactory.TokenList(new[]{
                                SyntaxFactory.Token(SyntaxKind.PublicKeyword),
                                SyntaxFactory.Token(SyntaxKind.VirtualKeyword)
                            })).WithBody(blockMethodSyntax);
                }
                else
                {
                    // The interface clone gets signatures only. It gets no hooks, no retry loop
                    // and no modifiers, since interface members take none.
                    methodSyntax = methodSyntax.WithSemicolonToken(SyntaxFactory.Token(SyntaxKind.SemicolonToken));
                }

                newMembers.Add(methodSyntax);
            }
            return result.AddMembers(newMembers.ToArray());
        }



        /// <summary>
        /// This method add A syntactic representation of the methods of a given type useful to generate the wcf class.
        /// </summary>
        /// <typeparam name="T">The Type of the syntactic node representation of the type owner of the method.</typeparam>
        /// <param name="methodOwnerTypeDeclaration">
        /// The syntactic node representation of the type owner of the method.
        /// (<c>type.AsTypeDeclarationSyntax()</c>)  
        /// </param>
        /// <param name="methodOwnerType">The Type of the method owner.</param>
        /// <returns>The syntactic node representation of the type enhanced with the wcf methods.</returns>
        public static T WithSingleChannelMethods<T>(this T methodOwnerTypeDeclaration, Type methodOwnerType, Type originalMethodOwnerType = null)
            where T : TypeDeclarationSyntax
        {
            return (T)methodOwnerTypeDeclaration.WithMethods(methodOwnerType, originalMethodOwnerType, SingleChannelServiceCall, false);
        }

        /// <summary>
        /// The syntax used to call the framework for a method from the generated class.
        /// </summary>
        /// <param name="method">Define the called method.</param>
        /// <param name="methodOwnerType">Define the type of the method's owner.(This parameter is useless here.)</param>
        /// <param name="hasReturn">Define if the method has a returned data.</param>
        /// <returns>The code block useded to call the framework.</returns>
        private static BlockSyntax SingleChannelServiceCall(MethodInfo method, Type methodOwnerType, bool hasReturn)
        {

            BlockSyntax ret = SyntaxFactory.Block();

            bool isFirst = true;

            // C# forbids reading an out parameter before it is assigned. Out parameters are passed
            // below into the wrapper constructors, so each is first set to default(T). For
            // example, "out int n" becomes "n = default(System.Int32);".
            foreach (ParameterInfo param in method.GetParameters())
            {
                if (param.IsOut)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                    }                  
                    ExpressionStatementSyntax voidReturn = SyntaxFactory.ExpressionStatement(SyntaxFactory.AssignmentExpression(SyntaxKind.SimpleAssignmentExpression, IdentifierName(param.Name),DefaultExpression(param.ParameterType.GetElementType().AsTypeSyntax())));
                    ret = ret.AddStatements(voidReturn);
                }
            }

            isFirst = true;
            foreach (ParameterInfo param in method.GetParameters())
            {
                if(isFirst && param.IsOut)
                {
                    isFirst = false;
                }
                // Each parameter gets a local wrapper named after it. For example, parameter "id"
                // becomes "SingleChannelCallParameter id_SingleChannelCallParameter = new
                // SingleChannelCallParameter(id, typeof(...),
                // SingleChannelCallParameterModifier.In);".
                string localVariableName = GetParameterWrapperName(param.Name);
                IList<ArgumentSyntax> ctorArgs = new List<ArgumentSyntax>();
                ctorArgs.Add(SyntaxFactory.Argument(SyntaxFactory.IdentifierName(param.Name)));
                Type paramType = param.ParameterType;
                if (param.ParameterType.IsByRef)
                {
                    paramType = param.ParameterType.GetElementType();
                }
                ctorArgs.Add(SyntaxFactory.Argument(SyntaxFactory.TypeOfExpression(paramType.AsTypeSyntax())));

                // Only out parameters are tagged Out. A ref parameter is tagged In, but it is
                // still copied back after the call, because that step tests IsByRef.
                SingleChannelCallParameterModifier modifier = param.IsOut ? SingleChannelCallParameterModifier.Out : SingleChannelCallParameterModifier.In;
                ctorArgs.Add(SyntaxFactory.Argument(SyntaxFactory.MemberAccessExpression(
                                                     SyntaxKind.SimpleMemberAccessExpression,
                                                     typeof(SingleChannelCallParameterModifier).AsTypeSyntax(),
                                                     SyntaxFactory.IdentifierName(modifier.ToString()))));

                var decl = SyntaxFactory.VariableDeclarator(localVariableName).WithInitializer(
                            SyntaxFactory.EqualsValueClause(SyntaxFactory.ObjectCreationExpression(
                                typeof(SingleChannelCallParameter).AsTypeSyntax()).WithArgumentList(
                                SyntaxFactory.ArgumentList(
                                    SyntaxFactory.SeparatedList<ArgumentSyntax>(
                                        ctorArgs)))));

                StatementSyntax localVariableInitialization = SyntaxFactory.LocalDeclarationStatement(SyntaxFactory.VariableDeclaration(typeof(SingleChannelCallParameter).AsTypeSyntax(), SyntaxFactory.SingletonSeparatedList(decl)));
                ret = ret.AddStatements(localVariableInitialization);
            }

            // The order of the arguments to CallMethod is: contract type, operation name, then the
            // wrappers in declaration order.
            var invokeArgs = new List<ArgumentSyntax>();
            //     * We add an argument with contractType for the call. This diverge from the normal call for the detection of methods with same name and same 
            //     *      signature on different stubs on the hosting side.
            invokeArgs.Add(SyntaxFactory.Argument(SyntaxFactory.TypeOfExpression(methodOwnerType.AsTypeSyntax())));
            string methodName = method.Name;
            // The wire name comes from OperationContract.Name when it is set. For example,
            // [OperationContract(Name = "GetV2")] on a method Get sends "GetV2". Otherwise the CLR
            // method name is sent.
            OperationContractAttribute opContractAttribute = method.GetCustomAttribute<OperationContractAttribute>();
            if (opContractAttribute != null && !string.IsNullOrEmpty( opContractAttribute.Name))
            {
                methodName = opContractAttribute.Name;
            }
            invokeArgs.Add(SyntaxFactory.Argument(SyntaxFactory.LiteralExpression(
                               SyntaxKind.StringLiteralExpression,
                               SyntaxFactory.Literal(methodName))));
            foreach (ParameterInfo param in method.GetParameters())
            {
                invokeArgs.Add(SyntaxFactory.Argument(SyntaxFactory.IdentifierName(GetParameterWrapperName(param.Name))));
            }

            var resultInit = SyntaxFactory.VariableDeclarator("singleChannelCallResponse").WithInitializer(
                SyntaxFactory.EqualsValueClause(
                    SyntaxFactory.InvocationExpression(SyntaxFactory.IdentifierName("CallMethod")).
                        WithArgumentList(SyntaxFactory.ArgumentList(SyntaxFactory.SeparatedList<ArgumentSyntax>(invokeArgs)))));

            StatementSyntax resultVariableInitialization = SyntaxFactory.LocalDeclarationStatement(
                                                               SyntaxFactory.VariableDeclaration(typeof(object).AsTypeSyntax(), SyntaxFactory.SingletonSeparatedList(resultInit)));

            ret = ret.AddStatements(resultVariableInitialization);

            isFirst = true;
            foreach (ParameterInfo param in method.GetParameters())
            {
                // Values are copied back from wrapper.Value for ref and out parameters, with a
                // cast to the element type. For example, "n =
                // (System.Int32)n_SingleChannelCallParameter.Value;".
                if (param.ParameterType.IsByRef)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                    }
                    StatementSyntax affectationOutRefVariable = SyntaxFactory.ExpressionStatement(SyntaxFactory.AssignmentExpression(SyntaxKind.SimpleAssignmentExpression, IdentifierName(param.Name), SyntaxFactory.CastExpression(param.ParameterType.GetElementType().AsTypeSyntax(), SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression, IdentifierName(GetParameterWrapperName(param.Name)), SyntaxFactory.IdentifierName("Value")))));
                    
                    ret = ret.AddStatements(affectationOutRefVariable);
                }
            }
            if (hasReturn)
            {
                // The untyped result is cast to the declared return type. A null result therefore
                // throws at run time when the return type is a value type.
                StatementSyntax returnStatement = SyntaxFactory.ReturnStatement(SyntaxFactory.CastExpression(method.ReturnType.AsTypeSyntax(), SyntaxFactory.IdentifierName("singleChannelCallResponse")));

                ret = ret.AddStatements(returnStatement);
            }
            else
            {
                StatementSyntax returnStatement = SyntaxFactory.ReturnStatement(null);
                ret = ret.AddStatements(returnStatement);
            }

            return ret;
        }

        private static bool IsVoidMethod(MethodInfo methodInfo)
        {
            if (methodInfo.ReturnType == typeof(void))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        private static string GetDefaultProxyName(Type iType)
        {
            // For example, IFoo becomes IFoo_Proxy. The contract's namespace is not part of the
            // name.
            return iType.Name + "_Proxy";
        }


        #region Tools
        /// <summary>
        /// Get the TypeSyntax of a Type.
        /// </summary>
        /// <param name="type">The Type</param>
        /// <returns>The TypeSyntax of the Type.</returns>
        internal static TypeSyntax AsTypeSyntax(this Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            TypeSyntax nameSyntax = GetSimpleNameSyntaxFromType(type);

            // Null for a type with no namespace (global namespace), so such a type comes out
            // unqualified.
            string[] typeNamespace = null;
            if (type.Namespace != null)
            {
                typeNamespace = type.Namespace.Split('.');
            }

            NameSyntax namespaceNameSyntax = null;
            // A nested type is qualified by its declaring type's syntax rather than by its
            // namespace, so Outer.Inner comes out as NS.Outer.Inner. The recursion climbs through
            // every nesting level.
            if (type.IsNested && type.DeclaringType != null)
            {
                namespaceNameSyntax = AsTypeSyntax(type.DeclaringType) as NameSyntax;
            }
            else if (typeNamespace != null)
            {
                namespaceNameSyntax = GetNamespaceNameSyntax(typeNamespace);
            }

            if (namespaceNameSyntax != null)
            {
                nameSyntax = SyntaxFactory.QualifiedName(namespaceNameSyntax, (SimpleNameSyntax)nameSyntax);
            }

            // Only single-dimension arrays get a rank specifier, so int[] becomes System.Int32[].
            // Names are always emitted as full CLR names, never as C# keywords.
            if (type.IsArray)
            {
                nameSyntax = SyntaxFactory.ArrayType(nameSyntax).WithRankSpecifiers(SyntaxFactory.SingletonList(SyntaxFactory.ArrayRankSpecifier(SyntaxFactory.SingletonSeparatedList<ExpressionSyntax>(SyntaxFactory.OmittedArraySizeExpression()))));
            }
            return nameSyntax;
        }

        private static SimpleNameSyntax GetSimpleNameSyntaxFromType(Type type)
        {
            SimpleNameSyntax nameSyntax = null;

            Type baseNameType = type;
            if (type.IsArray)
            {
                baseNameType = type.GetElementType();
            }

            if (baseNameType.IsGenericType)
            {

                Type[] genericArgs = baseNameType.GetGenericArguments();
                // The type arguments are converted recursively. For example,
                // List<Dictionary<string,int>> becomes
                // System.Collections.Generic.List<System.Collections.Generic.Dictionary<System.String,System.Int32>>.
                nameSyntax = ((GenericNameSyntax)GetSimpleNameSyntaxFromBaseType(baseNameType)).WithTypeArgumentList(SyntaxFactory.TypeArgumentList(SyntaxFactory.SeparatedList(genericArgs.Select(AsTypeSyntax))));

            }
            else
            {
                nameSyntax = GetSimpleNameSyntaxFromBaseType(baseNameType);
            }
            return nameSyntax;
        }

        private static SimpleNameSyntax GetSimpleNameSyntaxFromBaseType(Type type)
        {
            SimpleNameSyntax nameSyntax;
            if (type.IsGenericType)
            {
                // The arity suffix is stripped from the name, so "List`1" becomes "List". The
                // caller adds the type arguments.
                string genericBaseName = type.Name.Remove(type.Name.IndexOf('`'));
                nameSyntax = SyntaxFactory.GenericName(SyntaxFactory.Identifier(genericBaseName));
            }
            else
            {
                nameSyntax = SyntaxFactory.IdentifierName(type.Name);
            }
            return nameSyntax;
        }

        /// <summary>
        /// Get the NameSyntax from a Type.
        /// </summary>
        /// <param name="type">The Type to transform.</param>
        /// <returns>The NameSyntax of the type.</returns>
        internal static NameSyntax AsNameSyntax(this Type type)
        {
            TypeSyntax nametypeSyntax = AsTypeSyntax(type);
            // Null when the type syntax is not a name, for example an array type.
            return nametypeSyntax as NameSyntax;
        }

        private static NameSyntax GetNameSyntaxFromString(string typeFullName)
        {
            string[] splitType = typeFullName.Split('.');
            return GetNamespaceNameSyntax(splitType);
        }

        /// <summary>
        /// Get the NameSyntax from a String.
        /// </summary>
        /// <param name="splittedNamespace">The type to make in namespace syntactic form.</param>
        /// <returns>The NameSyntax created from a String.</returns>
        internal static NameSyntax GetNamespaceNameSyntax(this string[] splittedNamespace)
        {
            // An empty array returns null, a single segment returns an identifier, and longer
            // input builds qualifiers left to right. For example, ["A","B","C"] becomes
            // QualifiedName(QualifiedName(A, B), C).
            switch (splittedNamespace.Length)
            {
                case 0:
                    {
                        return null;
                    }
                case 1:
                    {
                        return SyntaxFactory.IdentifierName(splittedNamespace[0]);
                    }
            }
            return SyntaxFactory.QualifiedName(GetNamespaceNameSyntax(splittedNamespace.Take(splittedNamespace.Length - 1).ToArray()),
                                               SyntaxFactory.IdentifierName(splittedNamespace.Last()));
        }

        /// <summary>
        /// Get the Syntactic representation of a Expression Attribute from a Expression argument.
        /// </summary>
        /// <param name="arg">The Expression argument to transform.</param>
        /// <returns>The Syntactic representation of the argument.</returns>
        static ExpressionSyntax GetAttributeArgumentExpression(CustomAttributeTypedArgument arg)
        {
            Type argType = arg.ArgumentType;

            if (argType == typeof(string))
            {
                return SyntaxFactory.LiteralExpression(SyntaxKind.StringLiteralExpression, SyntaxFactory.Literal((string)arg.Value));
            }
            else if (argType.IsPrimitive)
            {
                if (argType == typeof(Int32))
                {
                    return SyntaxFactory.LiteralExpression(SyntaxKind.NumericLiteralExpression, SyntaxFactory.Literal((Int32)arg.Value));
                }
                else if (argType == typeof(Boolean))
                {
                    if ((Boolean)arg.Value)
                    {
                        return SyntaxFactory.LiteralExpression(SyntaxKind.TrueLiteralExpression);
                    }
                    else
                    {
                        return SyntaxFactory.LiteralExpression(SyntaxKind.FalseLiteralExpression);
                    }
                }
                else if (argType == typeof(decimal))
                {
                    return SyntaxFactory.LiteralExpression(SyntaxKind.NumericLiteralExpression, SyntaxFactory.Literal((decimal)arg.Value));
                }
                else if (argType == typeof(double))
                {
                    return SyntaxFactory.LiteralExpression(SyntaxKind.NumericLiteralExpression, SyntaxFactory.Literal((double)arg.Value));
                }
                else if (argType == typeof(float))
                {
                    return SyntaxFactory.LiteralExpression(SyntaxKind.NumericLiteralExpression, SyntaxFactory.Literal((float)arg.Value));
                }
                else if (argType == typeof(Int64))
                {
                    return SyntaxFactory.LiteralExpression(SyntaxKind.NumericLiteralExpression, SyntaxFactory.Literal((Int64)arg.Value));
                }
                else if (argType == typeof(char))
                {
                    return SyntaxFactory.LiteralExpression(SyntaxKind.CharacterLiteralExpression, SyntaxFactory.Literal((char)arg.Value));
                }
                else if (argType == typeof(UInt32))
                {
                    return SyntaxFactory.LiteralExpression(SyntaxKind.NumericLiteralExpression, SyntaxFactory.Literal((UInt32)arg.Value));
                }
                else if (argType == typeof(UInt64))
                {
                    return SyntaxFactory.LiteralExpression(SyntaxKind.NumericLiteralExpression, SyntaxFactory.Literal((UInt64)arg.Value));
                }
            }
            else if (argType.IsEnum)
            {
                // CustomAttributeData stores enum values as their underlying number. An Int32
                // value becomes a cast, for example (NS.MyEnum)2.
                if (arg.Value.GetType() == typeof(Int32))
                {
                    return SyntaxFactory.CastExpression(argType.AsTypeSyntax(), SyntaxFactory.LiteralExpression(SyntaxKind.NumericLiteralExpression, SyntaxFactory.Literal((Int32)arg.Value)));
                }
                else
                {
                    return SyntaxFactory.MemberAccessExpression(SyntaxKind.SimpleMemberAccessExpression,
                                    argType.AsTypeSyntax(), SyntaxFactory.IdentifierName(arg.Value.ToString()));
                }
            }
            else if (argType == typeof(Type))
            {
                return SyntaxFactory.TypeOfExpression(((Type)arg.Value).AsTypeSyntax());
            }

            // Argument kinds with no branch above throw, for example arrays and the primitive
            // types not listed.
            throw new InvalidOperationException("The object is not in the list of managed Expression. It's either a bug or we should manage some new Expression.");
        }

        private static string GetParameterWrapperName(string parameterName)
        {
            // For example, "count" becomes "count_SingleChannelCallParameter". The suffix keeps
            // the local from clashing with the parameter itself.
            return parameterName + "_SingleChannelCallParameter";
        }

        #endregion
    }
}

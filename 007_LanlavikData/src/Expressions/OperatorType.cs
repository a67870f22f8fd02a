using System;

namespace Lanlavik.Data.Expressions
{
    /// <summary>
    /// Enumeration for predefined expression operator types and operations.
    /// </summary>
    [Flags]
    public enum OperatorType
    {
        /// <summary>
        /// Undefined expression.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        None = 0,
        /// <summary>
        /// And.
        /// </summary>
        And = 1,
        /// <summary>
        /// A Server.TableName = 'VALUE' case sensitive expression.
        /// </summary>
        Equals = 2,
        /// <summary>
        /// B Server.TableName LIKE '%VALUE%' case insensitive expression.
        /// </summary>
        Contains = 4,
        /// <summary>
        /// Not.
        /// </summary>
        Not = 8,
        /// <summary>
        /// Or.
        /// </summary>
        Or = 16,
        /// <summary>
        /// C Server.TableName LIKE 'VALUE%' case insensitive expression.
        /// </summary>
        StartsWith = 32,
        /// <summary>
        /// D Server.TableName NOT LIKE '%VALUE%' case insensitive expression.
        /// </summary>
        NotContains = 64,
        /// <summary>
        /// E Server.TableName <> 'VALUE' case sensitive expression.
        /// </summary>
        NotEquals = 128,
        /// <summary>
        /// F Server.TableName LIKE '%VALUE' case insensitive expression.
        /// </summary>
        EndsWith = 256,
        /// <summary>
        /// G Server.TableName > 'VALUE'.
        /// </summary>
        GreaterThan = 512,
        /// <summary>
        /// H Server.TableName >= 'VALUE'.
        /// </summary>
        GreaterThanOrEqual = 1024,
        /// <summary>
        /// I Server.TableName < 'VALUE'.
        /// </summary>
        LessThan = 2048,
        /// <summary>
        /// J Server.TableName <= 'VALUE'.
        /// </summary>
        LessThanOrEqual = 4096,
        /// <summary>
        /// K Server.TableName = ''.
        /// </summary>
        IsEmpty = 8192,
        /// <summary>
        /// L Server.TableName <> ''.
        /// </summary>
        IsNotEmpty = 16384,
        /// <summary>
        /// A Server.TableName = 'VALUE' case insensitive expression.
        /// </summary>
        EqualsCaseInsensitive = 32768,
        /// <summary>
        /// N Server.TableName IN ('VALUE1', 'VALUE2', 'VALUE3').
        /// </summary>
        Belong = 65536,
        /// <summary>
        /// M Server.TableName NOT IN ('VALUE1', 'VALUE2', 'VALUE3').
        /// </summary>
        NotBelong = 131072,
        /// <summary>
        /// Non implanté : Recherche non sensible à la casse.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        UpperContains = 262144
    }
}

/*
 * Adds helpers for SQL parameters. GetValue reads a parameter's Value as T by first converting it
 * to the CLR type that matches the parameter's SqlDbType, and CreateOutput builds an output
 * parameter of a given name and type.
 */
using Microsoft.Data.SqlClient;
using System;
using System.Data;

namespace Obrovio.Common.DAL
{
    public static class SqlParameterEx
    {
        public static T GetValue<T>(this SqlParameter param)
        {
            // Both null and DBNull.Value give default(T), so with T as int the result is 0 and
            // cannot be told apart from a stored 0 unless T is int?.
            if (param.Value == null || param.Value == DBNull.Value)
            {
                return default(T);
            }
            else
            {
                switch (param.SqlDbType)
                {
                    case SqlDbType.BigInt:
                        // The converted value is boxed and then cast to T, so T must be the mapped
                        // type or its nullable form: a BigInt read as long or long? works, while T
                        // as int throws InvalidCastException.
                        return (T)Convert.ChangeType(param.Value, TypeCode.Int64);
                    case SqlDbType.Bit:
                        return (T)Convert.ChangeType(param.Value, TypeCode.Boolean);
                    case SqlDbType.Char:
                    case SqlDbType.NChar:
                    case SqlDbType.NText:
                    case SqlDbType.NVarChar:
                    case SqlDbType.Text:
                    case SqlDbType.VarChar:
                        return (T)Convert.ChangeType(param.Value, TypeCode.String);
                    case SqlDbType.DateTime:
                    case SqlDbType.SmallDateTime:
                    case SqlDbType.Date:
                    case SqlDbType.Time:
                    case SqlDbType.DateTime2:
                        return (T)Convert.ChangeType(param.Value, TypeCode.DateTime);
                    case SqlDbType.Decimal:
                        return (T)Convert.ChangeType(param.Value, TypeCode.Decimal);
                    case SqlDbType.Float:
                        return (T)Convert.ChangeType(param.Value, TypeCode.Double);
                    case SqlDbType.Int:
                        return (T)Convert.ChangeType(param.Value, TypeCode.Int32);
                    case SqlDbType.Money:
                    case SqlDbType.SmallMoney:
                        return (T)Convert.ChangeType(param.Value, TypeCode.Decimal);
                    case SqlDbType.Real:
                        return (T)Convert.ChangeType(param.Value, TypeCode.Single);
                    case SqlDbType.SmallInt:
                        return (T)Convert.ChangeType(param.Value, TypeCode.Int16);
                    case SqlDbType.TinyInt:
                        return (T)Convert.ChangeType(param.Value, TypeCode.Byte);
                    default:
                        // Types not listed, such as UniqueIdentifier or VarBinary, are returned
                        // only when the value already is a T; otherwise execution falls through to
                        // default(T).
                        if (param.Value is T)
                        {
                            return (T)param.Value;
                        }
                        break;
                }
            }
            return default(T);
        }

        public static SqlParameter CreateOutput(string parameterName, SqlDbType dbType)
        {
            return new SqlParameter
            {
                ParameterName = parameterName,
                SqlDbType = dbType,
                Direction = ParameterDirection.Output
            };
        }
    }
}

/*
 * Exercises small framework helpers: conversion of test strings to typed values, assembly
 * filtering, claim lookup, case-insensitive comparison, enum parsing, enum descriptions and the
 * content folder lookup.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Claims;
using Framework.ApiTests;
using Framework.Commun.Config;
using Framework.Commun.Tools;
using Framework.Data.Migrations;
using Xunit;

namespace Framework.Tests
{
    public class OutilsTests
    {
        [Fact]
        public void ConvertObjectOutilConvertitLesValeursDeTest()
        {
            // "NULL" converts to null even for a non-nullable int, and a nullable target converts
            // through its underlying type.
            Assert.Null(ConvertObjectOutil.ChangeType("NULL", typeof(int)));
            Assert.Equal(5, ConvertObjectOutil.ChangeType("5", typeof(int?)));
            Assert.Equal(1.5m, ConvertObjectOutil.ChangeType("1.5", typeof(decimal)));
            Assert.Equal(SgbdEnum.Oracle, ConvertObjectOutil.ChangeType("Oracle", typeof(SgbdEnum)));
            Assert.Equal(new DateTime(2019, 12, 25), ConvertObjectOutil.ChangeType("2019-12-25", typeof(DateTime)));
            Assert.Equal(Guid.Empty, ConvertObjectOutil.ChangeType(Guid.Empty.ToString(), typeof(Guid)));
            // Enum conversion is case-sensitive on names: "Oracle" converts while "oracle" throws
            // ArgumentException. A non-string value such as 3 gives null.
            Assert.Null(ConvertObjectOutil.ChangeType(3, typeof(SgbdEnum)));
            Assert.Throws<ArgumentException>(() => ConvertObjectOutil.ChangeType("oracle", typeof(SgbdEnum)));
        }

        [Fact]
        public void LesPetitsOutils()
        {
            // The assembly filter keeps the framework's own assembly and leaves out every assembly
            // whose name starts with System.
            Assert.Contains(AppDomain.CurrentDomain.GetNotMicrosoftOrSystemAssemblies(), a => a.GetName().Name == "Framework");
            Assert.DoesNotContain(AppDomain.CurrentDomain.GetNotMicrosoftOrSystemAssemblies(), a => a.GetName().Name.StartsWith("System"));

            var claims = new[] { new Claim("name", "Jean") };
            Assert.Equal("Jean", claims.GetValueOrNull("name"));
            Assert.Null(claims.GetValueOrNull("role"));

            Assert.True("ABC".EstEquivalent("abc"));
            // Unlike ChangeType, ToEnum ignores case and falls back to the given default, here
            // NotSet, for an unknown name.
            Assert.Equal(SgbdEnum.Firebird, "firebird".ToEnum(SgbdEnum.NotSet));
            Assert.Equal(SgbdEnum.NotSet, "inconnu".ToEnum(SgbdEnum.NotSet));
            Assert.Equal("SQL", SgbdEnum.SqlServer.GetDescription());

            // Without a Content folder two levels up, the assembly's own folder.
            Assert.Equal(Path.GetDirectoryName(typeof(OutilsTests).Assembly.Location), typeof(OutilsTests).ContentDirectory());
        }
    }
}

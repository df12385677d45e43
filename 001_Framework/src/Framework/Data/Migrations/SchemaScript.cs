/*
 * Identifies a migration script by schema name and version, and gives it value equality so that
 * two instances describing the same script compare equal.
 */
using System;
using Framework;

namespace Framework.Data.Migrations
{
    internal class SchemaScript : ISchemaScript, IEquatable<ISchemaScript>
    {
        private readonly string _nom;
        private readonly Version _versionSementique;

        public SchemaScript(string schema, Version version)
        {
            _nom = schema;
            _versionSementique = version;
        }

        public string Nom => _nom;

        public Version VersionSementique => _versionSementique;

        public static bool operator ==(SchemaScript left, SchemaScript right)
        {
            // The static object.Equals returns true when both are null and false when only one is;
            // otherwise it calls the Equals(object) override.
            return Equals(left, right);
        }

        public static bool operator !=(SchemaScript left, SchemaScript right)
        {
            return !(left == right);
        }

        public override bool Equals(object obj)
        {
            SchemaScript element = obj as SchemaScript;

            // An argument that is not a SchemaScript becomes null here, and the ISchemaScript
            // overload then returns false.
            return Equals(element);
        }

        public override int GetHashCode()
        {
            // The name is hashed ignoring case, so "Core" and "core" with the same version get the
            // same hash.
            return Nom.GetHashCode(StringComparison.OrdinalIgnoreCase) ^ VersionSementique.GetHashCode();
        }

        public bool Equals(ISchemaScript other)
        {
            if (other is null)
            {
                return false;
            }

            // Version equality compares every component, so 1.2 and 1.2.0 are not equal.
            return Nom.EstEquivalent(other.Nom) && VersionSementique == other.VersionSementique;
        }
    }
}

#!/usr/bin/env bash
# Installs, configures and starts Firebird 3 (Debian's firebird3.0-server) on 127.0.0.1:30052 with
# SYSDBA/masterkey, the values the service names, then creates the Dossier and COMMUN databases from
# base/dossier.sql and base/commun.sql (schema and a small data set).
# The service opens COMMUN as "<folder of its assembly>\COMMUN.FDB", or "<Repertoire>\COMMUN.FDB" once
# connexionReference.json names one: for each output folder given (by default the service's and its
# tests' Debug folders), and for the databases' folder, a Firebird alias maps that name to COMMUN.FDB.
# usage: scripts/firebird.sh [output folder ...]
set -euo pipefail
seldanix=$(cd "$(dirname "$0")/.." && pwd)
donnees=/var/lib/firebird/3.0/data/seldanix
conf=/etc/firebird/3.0
port=30052

if ! command -v isql-fb >/dev/null; then
  export DEBIAN_FRONTEND=noninteractive
  apt-get update -q
  apt-get install -y -q firebird3.0-server firebird3.0-utils
fi

sed -i "s/^#\?RemoteServicePort = .*/RemoteServicePort = $port/" $conf/firebird.conf
if ! (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null; then
  /usr/sbin/fbguard -daemon -forever
  for i in $(seq 1 30); do (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && break; sleep 1; done
fi

mkdir -p "$donnees"
chown firebird:firebird "$donnees"

motdepasse=$(sed -n 's/^ISC_PASSWORD="\(.*\)"/\1/p' $conf/SYSDBA.password)
if [ "$motdepasse" != masterkey ]; then
  # The random password Debian set at install; a machine already set up has masterkey.
  isql-fb -q <<SQL || echo "SYSDBA: password already set"
CREATE DATABASE 'localhost/$port:$donnees/MOTDEPASSE.FDB' USER 'SYSDBA' PASSWORD '$motdepasse';
ALTER USER SYSDBA PASSWORD 'masterkey';
COMMIT;
DROP DATABASE;
SQL
  sed -i 's/^ISC_PASSWORD=.*/ISC_PASSWORD="masterkey"/' $conf/SYSDBA.password
fi

for base in DOSSIER COMMUN; do
  fichier="$donnees/$base.FDB"
  if [ -f "$fichier" ]; then
    echo "DROP DATABASE;" | isql-fb -q -user SYSDBA -password masterkey "localhost/$port:$fichier"
  fi
  echo "CREATE DATABASE 'localhost/$port:$fichier' USER 'SYSDBA' PASSWORD 'masterkey' DEFAULT CHARACTER SET UTF8;" | isql-fb -q
  script="$seldanix/base/$(echo $base | tr A-Z a-z).sql"
  isql-fb -q -bail -user SYSDBA -password masterkey -i "$script" "localhost/$port:$fichier"
done

if [ $# -eq 0 ]; then
  set -- "$seldanix/bin/Debug/net10.0" "$seldanix/../tests/SELDANIX.Tests/bin/Debug/net10.0"
fi
for dossier in "$@" "$donnees"; do
  dossier=$(realpath -m "$dossier")
  alias="$dossier\\COMMUN.FDB"
  grep -qxF "$alias = $donnees/COMMUN.FDB" $conf/databases.conf || echo "$alias = $donnees/COMMUN.FDB" >> $conf/databases.conf
done
echo "Firebird: 127.0.0.1:$port, Dossier $donnees/DOSSIER.FDB, COMMUN $donnees/COMMUN.FDB"

#!/usr/bin/env bash
# Starts Debian's slapd for TalmeFen's LDAP command on loopback, without TLS, with the suffix
# dc=example,dc=com and one entry uid=user45 that anyone may read.
# Usage: start.sh DIR PORT; stop: kill the PID in DIR/slapd.pid.
set -eu
dir=$1 port=$2
mkdir -p "$dir/db"
cat > "$dir/slapd.conf" <<CONF
include /etc/ldap/schema/core.schema
include /etc/ldap/schema/cosine.schema
include /etc/ldap/schema/inetorgperson.schema
pidfile $dir/slapd.pid
modulepath /usr/lib/ldap
moduleload back_mdb
database mdb
suffix "dc=example,dc=com"
directory $dir/db
CONF
/usr/sbin/slapadd -f "$dir/slapd.conf" <<LDIF
dn: dc=example,dc=com
objectClass: dcObject
objectClass: organization
o: Praxis
dc: example

dn: uid=user45,dc=example,dc=com
objectClass: inetOrgPerson
uid: user45
cn: Max Muster
sn: Muster
mail: max@example.com
LDIF
/usr/sbin/slapd -f "$dir/slapd.conf" -h "ldap://127.0.0.1:$port/"

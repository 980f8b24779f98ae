#!/usr/bin/env bash
# Writes the registry key by which the worker finds the spell checker assembly (TXSpell) into a
# Mono registry store of its own: HKLM\SOFTWARE\Microsoft\.NETFramework\v4.0.30319\AssemblyFoldersEx\
# TX Spell 10.0 .NET for Windows Forms, its default value the folder of TXSpell.dll. Mono reads the
# machine hive from the folder MONO_REGISTRY_PATH names, so start the service (and its workers)
# with MONO_REGISTRY_PATH=STORE; without it they do not see this key.
#
#     tests/worker-client/txspell_key.sh STORE [FOLDER]    # FOLDER: default, the stand-in's build folder
set -euo pipefail
store=${1:?usage: txspell_key.sh STORE [FOLDER]}
folder=$(realpath "${2:-$(dirname "$0")/../../stubs/txspell/bin/Debug/net48}")
key="$store/LocalMachine/software/microsoft/.netframework/v4.0.30319/assemblyfoldersex/tx spell 10.0 .net for windows forms"
mkdir -p "$key"
printf '<values>\n<value name=""\ntype="string">%s</value>\n</values>\n' "$folder" > "$key/values.xml"
echo "$key -> $folder"

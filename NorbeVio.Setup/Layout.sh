#!/usr/bin/env bash
# Legt den Setup-Ordner an, wie ihn Setup.exe erwartet (Installer.QuellenPruefen):
#   <Ziel>/Setup.exe, Setup.exe.config
#   <Ziel>/Programm/          veröffentlichtes NorbeVio (NorbeVio.exe ...)
#   <Ziel>/Sql/Mandantenliste.sql   idempotentes Migrationsskript von MandantenDbContext
#   <Ziel>/Sql/Mandant.sql          idempotentes Migrationsskript von FakturaDbContext
#   <Ziel>/Sql/Grunddaten.sql       dieselben Grunddaten wie im Programm (NorbeVio.Data)
# Die SQL-Dateien werden jedes Mal mit dotnet-ef aus NorbeVio.Data erzeugt, nicht in git gehalten.
#
# Aufruf:  NorbeVio.Setup/Layout.sh <Zielordner> [<Ordner mit dem veröffentlichten Programm>]
# Ohne zweiten Ordner wird NorbeVio.App für win-x64 veröffentlicht.
# Braucht: dotnet SDK 10; dotnet-ef kommt als lokales Werkzeug aus .config/dotnet-tools.json.
set -euo pipefail

if [ $# -lt 1 ]; then
  echo "Aufruf: $0 <Zielordner> [<Programmordner>]" >&2
  exit 2
fi
root=$(cd "$(dirname "$0")/.." && pwd)
ziel=$(realpath -m "$1")
programm=${2:-}
konfig=${KONFIGURATION:-Release}
cd "$root"
dotnet tool restore >/dev/null

mkdir -p "$ziel/Programm" "$ziel/Sql"

# --- Setup.exe -------------------------------------------------------------
dotnet build "$root/NorbeVio.Setup/NorbeVio.Setup.csproj" -c "$konfig" -nologo -v q
cp "$root/NorbeVio.Setup/bin/$konfig/net48/Setup.exe" "$root/NorbeVio.Setup/bin/$konfig/net48/Setup.exe.config" "$ziel/"

# --- Programm ----------------------------------------------------------------
if [ -n "$programm" ]; then
  cp -r "$programm/." "$ziel/Programm/"
else
  dotnet publish "$root/NorbeVio.App/NorbeVio.App.csproj" -c "$konfig" -r win-x64 --self-contained false \
    -nologo -v q -o "$ziel/Programm"
fi

# --- SQL-Dateien aus NorbeVio.Data ---------------------------------------------
data="$root/NorbeVio.Data/NorbeVio.Data.csproj"
dotnet build "$data" -c "$konfig" -nologo -v q
dotnet ef migrations script --idempotent --no-build --configuration "$konfig" \
  --project "$data" --startup-project "$data" --context MandantenDbContext -o "$ziel/Sql/Mandantenliste.sql"
dotnet ef migrations script --idempotent --no-build --configuration "$konfig" \
  --project "$data" --startup-project "$data" --context FakturaDbContext -o "$ziel/Sql/Mandant.sql"
grunddaten=$(find "$root/NorbeVio.Data" -name Grunddaten.sql -not -path '*/bin/*' -not -path '*/obj/*' | head -n 1)
if [ -z "$grunddaten" ]; then
  echo "Grunddaten.sql fehlt in NorbeVio.Data" >&2
  exit 1
fi
cp "$grunddaten" "$ziel/Sql/Grunddaten.sql"

echo "Setup-Ordner angelegt: $ziel"

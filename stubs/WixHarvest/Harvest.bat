#!/usr/bin/env bash
# STAND-IN for the WiX harvest step (heat.exe, a host program) that InstallerUpdater runs as
# Harvest.bat in its working folder: writes out.wxs there, harvesting the files of the service's
# build folder (NSS_HARVEST_SOURCE, by default the Debug build beside this repository's 004 folder)
# as one component each, with CRLF line endings, in the layout InstallerUpdater's patterns read.
source=${NSS_HARVEST_SOURCE:-../../../006_NucSoftwareStudioService/bin/Debug/net48}
{
  echo '<?xml version="1.0" encoding="utf-8"?>'
  echo '<Wix xmlns="http://schemas.microsoft.com/wix/2006/wi">'
  echo '    <Fragment>'
  echo '        <DirectoryRef Id="INSTALLFOLDER">'
  echo '            <Directory Id="dirPackage" Name="Package">'
  n=0
  for file in "$source"/*; do
    [ -f "$file" ] || continue
    n=$((n + 1))
    echo "                <Component Id=\"cmp$n\" Guid=\"*\">"
    echo "                    <File Id=\"fil$n\" KeyPath=\"yes\" Source=\"SourceDir\\$(basename "$file")\" />"
    echo '                </Component>'
  done
  echo '            </Directory>'
  echo '        </DirectoryRef>'
  echo '    </Fragment>'
  echo '    <Fragment>'
  echo '        <ComponentGroup Id="MyComponentGroup">'
  for i in $(seq 1 $n); do
    echo "            <ComponentRef Id=\"cmp$i\" />"
  done
  echo '        </ComponentGroup>'
  echo '    </Fragment>'
  echo '</Wix>'
} | sed 's/$/\r/' > out.wxs

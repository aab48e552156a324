#!/bin/sh
# Rebuilds, for every folder of this content depot (Common, Anthology1, ...), the manifest bundle named
# like the folder and its asset_manifest_hash bundle, in the engine stand-in's bundle format (see the top
# of stubs/UnityEngine/AssetBundle.cs). A pack's hash is the MD5 of its file, so an edited pack gets a
# new hash, and so does the folder's manifest. Run it after adding or editing any assetbundle* file.
set -e
cd "$(dirname "$0")"
for dir in */; do
    folder=${dir%/}
    manifest=""
    for pack in "$folder"/assetbundle*; do
        [ -f "$pack" ] || continue
        hash=$(md5sum "$pack" | cut -d' ' -f1)
        manifest="$manifest${manifest:+,}
    \"$(basename "$pack")\": { \"hash\": \"$hash\", \"deps\": [] }"
    done
    printf '{ "bundle": "%s", "assets": [], "manifest": {%s\n} }\n' "$folder" "$manifest" > "$folder/$folder"
    hash=$(md5sum "$folder/$folder" | cut -d' ' -f1)
    printf '{ "bundle": "asset_manifest_hash", "assets": [ { "name": "Assets/AssetBundleManifestHash.txt", "type": "TextAsset", "text": "%s" } ] }\n' "$hash" > "$folder/asset_manifest_hash"
done

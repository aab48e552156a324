#!/bin/sh
# Re-encrypts a sample chapter's ink into its story's chapter asset pack, as the game expects it
# (SceneStoryManager.LoadStory -> GameUtils.DecryptAesBase64): the ink JSON as UTF-16LE text,
# AES-256-CBC (PKCS7) with key and IV = the first 32 and next 16 bytes of
# PBKDF2-HMAC-SHA1(password = the chapter key, salt = "SALT_PLACEHOLDER", 1000 iterations), base64.
# The chapter key is the one the server stand-in hands out for that story's chapter 0 at chapter start
# (stubs/Services/App42/Server.Story.cs, ChapterKeys). Arguments: the story (0, the default, or 1), its key
# (default story 0's), and the pack's other assets (a JSON list's items). Run from anywhere, then rebuild the manifests:
#   sh 002_AssetBundles/content/encrypt-chapter.sh && sh 002_AssetBundles/content/rebuild-manifests.sh
#   sh 002_AssetBundles/content/encrypt-chapter.sh 1 cQ2vN8wLx4TbE7uRk1ZpH6sYd3GmJ9aF \
#     '{ "name": "cal", "type": "AssetStoryNpc", "json": { "id": "cal" } }, { "name": "dan", "type": "AssetStoryNpc", "json": { "id": "dan" } }'
set -e
STORY="${1:-0}"
KEY="${2:-IIapoOwBf0AgvE6u5ZxTQp6nBEo5y3Tz}"
cd "$(dirname "$0")/Anthology$((STORY + 1))"
DERIVED=$(openssl kdf -keylen 48 -kdfopt digest:SHA1 -kdfopt "pass:$KEY" -kdfopt salt:SALT_PLACEHOLDER \
  -kdfopt iter:1000 PBKDF2 | tr -d ':\n')
CIPHER=$(iconv -f UTF-8 -t UTF-16LE "story${STORY}chapter0.ink.json" \
  | openssl enc -aes-256-cbc -K "$(echo "$DERIVED" | cut -c1-64)" -iv "$(echo "$DERIVED" | cut -c65-96)" | base64 -w0)
printf '{"bundle":"assetbundlestory%sassetpack0","assets":[{"name":"chapterInk","type":"TextAsset","text":"%s"}%s]}\n' \
  "$STORY" "$CIPHER" "${3:+, $3}" > "assetbundlestory${STORY}assetpack0"

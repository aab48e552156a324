#!/bin/sh
# Re-encrypts the sample chapter's ink into the chapter asset pack, as the game expects it
# (SceneStoryManager.LoadStory -> GameUtils.DecryptAesBase64): the ink JSON as UTF-16LE text,
# AES-256-CBC (PKCS7) with key and IV = the first 32 and next 16 bytes of
# PBKDF2-HMAC-SHA1(password = the chapter key, salt = "SALT_PLACEHOLDER", 1000 iterations), base64.
# The chapter key is the one the server stand-in hands out for story 0 chapter 0 at chapter start
# (stubs/Services/App42/Server.Story.cs, ChapterKeys). Run from anywhere, then rebuild the manifests:
#   sh 002_AssetBundles/content/Anthology1/encrypt-chapter.sh && sh 002_AssetBundles/content/rebuild-manifests.sh
set -e
cd "$(dirname "$0")"
KEY="${1:-IIapoOwBf0AgvE6u5ZxTQp6nBEo5y3Tz}"
DERIVED=$(openssl kdf -keylen 48 -kdfopt digest:SHA1 -kdfopt "pass:$KEY" -kdfopt salt:SALT_PLACEHOLDER \
  -kdfopt iter:1000 PBKDF2 | tr -d ':\n')
CIPHER=$(iconv -f UTF-8 -t UTF-16LE story0chapter0.ink.json \
  | openssl enc -aes-256-cbc -K "$(echo "$DERIVED" | cut -c1-64)" -iv "$(echo "$DERIVED" | cut -c65-96)" | base64 -w0)
printf '{"bundle":"assetbundlestory0assetpack0","assets":[{"name":"chapterInk","type":"TextAsset","text":"%s"}]}\n' \
  "$CIPHER" > assetbundlestory0assetpack0

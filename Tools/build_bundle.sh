#!/usr/bin/env bash
# Writes the placeholder asset bundle "jjbadiavolo" (blank art, in the host stand-in's plain text
# bundle format) and a blank sound bank "JJBADiavolo.bnk" into the folder given (default: build/).
# Bundle lines: texture <name> | material <name> | prefab <name> followed by
# child <name> <material or -> [<x,y,z> <sx,sy,sz>] lines | text <name> ... end
set -euo pipefail
out="${1:-$(dirname "$0")/../build}"
mkdir -p "$out"
{
  echo "# jjbadiavolo: placeholder bundle, blank art"
  for t in texDiavoloIcon texDiavoloPassive texDiavoloPrimary texDiavoloSecondary texDiavoloUtility \
           texDiavoloSpecial texDiavoloStandSpecial texDiavoloUltimate texDiavoloSkin texDiavoloCutIn; do
    echo "texture $t"
  done
  for m in matDiavolo matDiavolo_c1 matDiavolo_c2 matDiavoloHair matKingCrimson matKingCrimson1; do
    echo "material $m"
  done
  echo "prefab mdlDiavolo"
  echo "child MeshBody matDiavolo"
  echo "child MeshHair matDiavoloHair"
  echo "child SwordHitbox - 0,1,1.2 2,2,2"
  echo "prefab DiavoloDisplay"
  echo "child MeshBody matDiavolo"
  echo "prefab mdlKingCrimson"
  echo "child MeshKingCrimson matKingCrimson"
  echo "prefab mdlKingCrimson1"
  echo "child MeshKingCrimson matKingCrimson1"
  echo "text DiavoloUltimateCamera"
  echo "h1 0 0,2,-4"
  echo "h1 1.5 1.5,1.8,-2.5"
  echo "h3 0 0,1.5,3"
  echo "h3 1.3 0,3,6"
  echo "end"
} > "$out/jjbadiavolo"
: > "$out/JJBADiavolo.bnk"

#!/bin/sh
# Stand-in for the AI engine's C:\AI_Engine\run.bat: starts the ComfyUI stand-in (ComfyUI.dll, beside this script's
# target) in the current folder, the engine's folder. The process becomes the server, so stopping it stops the server.
exec dotnet "$(dirname "$(readlink -f "$0")")/ComfyUI.dll"

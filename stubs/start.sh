#!/bin/sh
# Starts BelteDex from bin/ (built by the README's build command) with what it needs from stubs/:
# the renderer stand-in (MONO_BROWSER_ENGINE=webkit), MONO_IOMAP for the backslash paths of the
# favourites, a Favorites folder in the profile, and the switch-input stand-in in the foreground,
# which sends each typed line to the browser as a command. The browser's log goes to bin/BelteDex.log.
cd "$(dirname "$0")/../bin" || exit 1
mkdir -p "$HOME/Favorites"
export MONO_IOMAP=all MONO_BROWSER_ENGINE=webkit
mono BelteDex.exe > BelteDex.log 2>&1 &
exec mono PelranixStandIn.exe

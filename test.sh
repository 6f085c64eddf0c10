#!/usr/bin/env bash
# 安装缺少的软件包，编译全部项目，在 Xvfb 中运行测试
set -eu
cd "$(dirname "$0")"
missing=""
for package in mono-devel xvfb xauth fonts-wqy-microhei; do
    dpkg -s "$package" >/dev/null 2>&1 || missing="$missing $package"
done
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi
dotnet build WebPrint.slnx
xvfb-run -a mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Debug/net48/Tests.dll

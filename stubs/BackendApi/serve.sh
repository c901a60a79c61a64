# Sourced by test.sh and start.sh: builds and starts the back-end stand-in on localhost:5080, stops it on exit.
dotnet build stubs/BackendApi -c Release -v q --nologo
dotnet stubs/BackendApi/bin/Release/net10.0/BackendApi.dll > /tmp/BackendApi.log 2>&1 &
api=$!
trap 'kill $api 2>/dev/null || true' EXIT
for i in $(seq 100); do
    (echo > /dev/tcp/127.0.0.1/5080) 2>/dev/null && break
    kill -0 $api || { cat /tmp/BackendApi.log; exit 1; }
    sleep 0.3
done

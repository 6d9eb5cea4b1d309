STUBS := $(CURDIR)/stubs

stubs/libAdjstuf.so: stubs/adjstuf.c
	gcc -shared -fPIC -Wall $$(pkg-config --cflags mono-2) -o $@ $<

test: stubs/libAdjstuf.so
	LD_LIBRARY_PATH=$(STUBS) xvfb-run -a dotnet test tests/Adjstuf.Tests

run: stubs/libAdjstuf.so
	dotnet build src
	LD_LIBRARY_PATH=$(STUBS) ADJSTUF_SCRIPT=$(STUBS)/adjstuf.script mono src/bin/Debug/net48/Adjstuf.exe

.PHONY: test run
